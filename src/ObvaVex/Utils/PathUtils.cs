/*
 * Builds, compares and matches file-system paths through static helpers that share one switch,
 * UnixPath. When UnixPath is set, Combine and GetRelativePath turn backslashes into the platform
 * separator, and wildcard matching uses a plain anchored, case-sensitive regex instead of the
 * Windows-style mask rules. Compare orders paths as text, ignoring case under the current culture.
 * Equals first resolves both paths to full paths without trailing separators, so its result
 * depends on the current directory. PathComparer exposes Compare and Equals for sorted and hashed
 * collections, and hashes the same normalized form that Equals compares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObvaVex.Collections;
using System.IO;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Path utils
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// Unix path
        /// </summary>
        public static bool UnixPath { get; set; }

        /// <summary>
        /// Path comparer
        /// </summary>
        public static readonly PathComparer PathComparer = new PathComparer();

        #region Public Common
        /// <summary>
        /// Combines one or more strings into a path
        /// </summary>
        /// <param name="paths">Paths</param>
        public static string Combine(params string[] paths)
        {
            // An empty argument list gives an empty string instead of calling Path.Combine.
            if (paths.Length == 0)
            {
                return string.Empty;
            }
            // update path Characters on unix
            if (UnixPath)
            {
                // When the caller passes an array rather than separate arguments, this rewrites
                // that caller's array in place.
                for (int i = 0; i < paths.Length; i++)
                {
                    paths[i] = ReplaceDirectorySeparatorChar(paths[i]);
                }
            }

            // root the path if needed
            for (int i = paths.Length - 1; i >= 1; i--)
            {
                // The loop scans from the last element down to the second, so the rightmost rooted
                // element after the first wins.
                if (IsPathRootedEx(paths[i]))
                {
                    // That rooted element is returned alone, without the elements before or after
                    // it.
                    return paths[i];
                }
                // Leading separators are stripped so Path.Combine appends the segment rather than
                // treating it as a root; only DirectorySeparatorChar is stripped here.
                paths[i] = paths[i].TrimStart(Path.DirectorySeparatorChar);
            }

            // root the path
            if (IsPathRootedEx(paths[0]))
            {
                // A rooted result goes through GetFullPath, which resolves "." and ".." segments;
                // e.g. on Windows Combine(@"C:\a", @"..\b") gives @"C:\b".
                return (Path.GetFullPath(Path.Combine(paths)));
            }

            // Relative results are joined as they stand, with any ".." segments left unresolved.
            return (Path.Combine(paths));
        }

        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="path1">Path 1</param>
        /// <param name="path2">Path 2</param>
        /// <returns></returns>
        public static int Compare(string path1, string path2)
        {
            // This is a purely textual comparison with no normalization, so @"a\b" and @"a\b\" are
            // ordered as different strings.
            return string.Compare(path1, path2, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Compares two file dates
        /// </summary>
        /// <param name="file1">File 1</param>
        /// <param name="file2">File 2</param>
        /// <returns></returns>
        public static int CompareFileDate(string file1, string file2)
        {
            // Returns 1 when file1 is newer, -1 when it is older and 0 when the times are equal. A
            // missing file makes GetLastWriteTime return a fixed early date rather than throw, so
            // a missing file sorts as oldest.
            DateTime oFile1Date;
            try
            {
                oFile1Date = File.GetLastWriteTime(file1);
            }
            catch
            {
                // If file1's time cannot be read, the result is -1 when file2 exists and 0
                // otherwise.
                return File.Exists(file2) ? -1 : 0;
            }

            DateTime oFile2Date;
            try
            {
                oFile2Date = File.GetLastWriteTime(file2);
            }
            catch
            {
                // If only file2's time cannot be read, file1 counts as newer.
                return 1;
            }

            if (oFile1Date > oFile2Date)
            {
                return 1;
            }
            else if (oFile1Date < oFile2Date)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Escapes any invalid filename character (for a filename not a complete path)
        /// </summary>
        /// <param name="name">Path</param>
        /// <param name="replacingCharacter">Replacing character</param>
        /// <returns></returns>
        public static string EscapeName(string name, char replacingCharacter = '_')
        {
            // The invalid file-name characters include the directory separators, so this is meant
            // for a single name, not a whole path.
            var pathChars = Path.GetInvalidFileNameChars();
            if (pathChars.Contains(replacingCharacter))
            {
                // This guard keeps the output from still holding an invalid character.
                throw new ArgumentException("Replacing character cannot be an invalid character", nameof(replacingCharacter));
            }

            foreach (var chr in pathChars)
            {
                // Each invalid character is replaced in turn; e.g. on Windows "a:b?" becomes
                // "a_b_".
                name = name.Replace(chr, replacingCharacter);
            }

            return name;
        }

        /// <summary>
        /// Checks if two paths point to the same location
        /// </summary>
        /// <param name="path1">Path 1</param>
        /// <param name="path2">Path 2</param>
        /// <returns></returns>
        public static bool Equals(string path1, string path2)
        {
            // A null or empty path is never equal to anything, not even another empty path.
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return false;
            }
            string normalizedPath1 = NormalizePath(path1);
            string normalizedPath2 = NormalizePath(path2);
            return string.Compare(normalizedPath1, normalizedPath2, StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets a section of a path minus its root
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns></returns>
        public static string GetPathWithoutRoot(string path)
        {
            // Strips whatever Path.GetPathRoot reports; e.g. on Windows @"C:\x\y" gives @"x\y".
            return path.Substring(Path.GetPathRoot(path).Length);
        }

        /// <summary>
        /// Gets the relative path
        /// </summary>
        /// <param name="fromPath">Path</param>
        /// <param name="toPath">Path</param>
        /// <returns></returns>
        public static string GetRelativePath(this string fromPath, string toPath)
        {
            fromPath = ReplaceDirectorySeparatorChar(fromPath);
            toPath = ReplaceDirectorySeparatorChar(toPath);

            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException(nameof(fromPath));
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException(nameof(toPath));
            }

            // A relative path is anchored on the current directory before it is turned into a Uri.
            if (!Path.IsPathRooted(fromPath))
            {
                fromPath = Combine(Environment.CurrentDirectory, fromPath);
            }

            if (!Path.IsPathRooted(toPath))
            {
                toPath = Combine(Environment.CurrentDirectory, toPath);
            }

            // The trailing separator makes Uri treat fromPath as a directory. Without it, going
            // from @"C:\a" to @"C:\a\b" would give "a/b" instead of "b".
            if (!fromPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fromPath += Path.DirectorySeparatorChar;
            }

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            // When the two URIs differ in scheme or host type, no relative form exists, so the
            // absolute toPath is returned.
            if (fromUri.Scheme != toUri.Scheme || fromUri.HostNameType != toUri.HostNameType)
            {
                return toPath;
            }

            var relativeUri = fromUri.MakeRelativeUri(toUri);
            // Uri escapes characters such as spaces (%20), so the text is unescaped back to plain
            // path characters.
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toUri.Scheme == "file")
            {
                // Uri always uses forward slashes, so file paths get the platform separator back.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// Checks if the subpath is the descendant
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="subPath">Subpath</param>
        /// <returns></returns>
        public static bool IsInPath(string path, string subPath)
        {
            // Both paths are split into segments after trimming outer separators. The segments are
            // compared pairwise up to the shorter length, ignoring case. The result is true when
            // either path is a segment prefix of the other; e.g. (@"a\b", @"a\b\c") and (@"a\b\c",
            // @"a\b") both give true.
            path = path.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var pathNodes = path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            subPath = subPath.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var subPathNodes = subPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            for (int i = 0; i < Math.Min(pathNodes.Length, subPathNodes.Length); i++)
            {
                if (string.Compare(pathNodes[i], subPathNodes[i], StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the path is rooted (test for file format 'file://'
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPathRootedEx(string path)
        {
            if (Uri.TryCreate(path, UriKind.Absolute, out var result) && result.Scheme == Uri.UriSchemeFile)
            {
                return true;
            }

            // remove the first slash
            path = path.TrimStart('\\');

            // Rootedness is judged after leading backslashes are removed; e.g. on Windows @"\temp"
            // is judged as "temp" and so is not rooted, while "/temp" is still rooted.
            return Path.IsPathRooted(path);
        }

        /// <summary>
        /// Checks if the Path is valid
        /// </summary>
        /// <param name="fileName">Path to check</param>
        public static bool IsValidPath(string fileName)
        {
            // The check only asks whether a FileInfo can be built; the file need not exist. Only
            // these three exception types give false, and any other exception propagates.
            FileInfo f = null;
            try
            {
                f = new FileInfo(fileName);
            }
            catch (ArgumentException) { }
            catch (PathTooLongException) { }
            catch (NotSupportedException) { }
            return f != null;
        }

        /// <summary>
        /// Checks if the file name matches the wildcard
        /// </summary>
        /// <param name="fileName">Path</param>
        /// <param name="wildcard">Wildcard</param>
        public static bool MatchWildcard(this string fileName, string wildcard)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (wildcard == null)
            {
                throw new ArgumentNullException(nameof(wildcard));
            }

            return CheckWildcardMatch(fileName, wildcard);
        }
        #endregion

        #region Private Common
        /// <summary>
        /// Checks the wildcard match
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <param name="wildcard">Wildcard</param>
        private static bool CheckWildcardMatch(string fileName, string wildcard)
        {
            // Under UnixPath, * matches any run of characters and ? matches exactly one character,
            // anchored and case-sensitive; e.g. "*.txt" becomes ^.*\.txt$.
            if (UnixPath)
            {
                string unixRegex = Regex.Escape(wildcard).Replace(@"\*", ".*").Replace(@"\?", ".");
                return Regex.IsMatch(fileName, "^" + unixRegex + "$");
            }

            // A ".." is allowed only if every character from it to the end is a dot; e.g. "a..b"
            // matches no name at all.
            var indexOfInvalidDotPattern = wildcard.IndexOf("..", StringComparison.Ordinal);
            if (indexOfInvalidDotPattern >= 0)
            {
                for (; indexOfInvalidDotPattern < wildcard.Length; ++indexOfInvalidDotPattern)
                {
                    if (wildcard[indexOfInvalidDotPattern] != Convert.ToChar("."))
                    {
                        return false;
                    }
                }
            }

            // Trailing dots are stripped, and the next line records whether any were present.
            var normalizedWildcard = Regex.Replace(wildcard, @"\.+$", "");

            var wildcardEndsOnDot = (normalizedWildcard.Length != wildcard.Length);
            var numberOfExtraQuestionMarksAtEnd = 0;
            if (wildcardEndsOnDot)
            {
                // Counts the * and ? just before the trailing dots, adding 1 per ? and 32767 per
                // *, then cuts them off. E.g. "a??." counts 2, leaves "a", and ends as
                // ^a[^.]{0,2}$, which matches "a", "ab" and "abc" but not "a.b".
                var i = normalizedWildcard.Length - 1;
                for (; i >= 0; i--)
                {
                    var ch = normalizedWildcard[i];
                    if (ch == Convert.ToChar("*"))
                    {
                        numberOfExtraQuestionMarksAtEnd += 32767;
                    }
                    else if (ch == Convert.ToChar("?"))
                    {
                        ++numberOfExtraQuestionMarksAtEnd;
                    }
                    else
                    {
                        break;
                    }
                }

                if (numberOfExtraQuestionMarksAtEnd > 0)
                {
                    normalizedWildcard = normalizedWildcard.Substring(0, i + 1);
                }
            }

            var hasMoreThanZeroExtraQuestionMarksAtEnd = numberOfExtraQuestionMarksAtEnd > 0;
            var wildcardEndsOnDotStar =
                hasMoreThanZeroExtraQuestionMarksAtEnd && normalizedWildcard.EndsWith(".");
            // When the cut leaves a final dot, as "*.*." leaves "*.", that dot is dropped and the
            // extension becomes the optional group built below.
            if (wildcardEndsOnDotStar)
            {
                normalizedWildcard = normalizedWildcard.Substring(0, normalizedWildcard.Length - 1);
            }

            // Repeated trailing ".*" groups that are not at the start collapse into one; e.g.
            // "a.*.*" becomes "a.*".
            normalizedWildcard = Regex.Replace(normalizedWildcard, @"(?!^)(\.\*)+$", ".*");

            // Regex.Escape turns * into \* and ? into \?, which are the only tokens rewritten into
            // patterns below.
            var escapedWildcard = Regex.Escape(normalizedWildcard);
            string fixedMask, finalMask;

            if (wildcardEndsOnDotStar)
            {
                fixedMask = @"^" + escapedWildcard;
                // This allows an optional dot followed by up to the counted number of non-dot
                // characters.
                finalMask = @"(\.[^.]{0," + numberOfExtraQuestionMarksAtEnd + @"})?$";
            }
            else if (hasMoreThanZeroExtraQuestionMarksAtEnd)
            {
                fixedMask = @"^" + escapedWildcard;
                // This allows up to the counted number of non-dot characters at the end.
                finalMask = @"[^.]{0," + numberOfExtraQuestionMarksAtEnd + @"}$";
            }
            else
            {
                fixedMask = @"^" + escapedWildcard;
                finalMask = @"$";
            }

            // A mask ending in an escaped ".*" makes that extension optional, so "a.*" also
            // matches "a". The length check spares a mask that is only ^\.\* (5 characters).
            if (fixedMask.EndsWith(@"\.\*") && fixedMask.Length > 5)
            {
                fixedMask = fixedMask.Substring(0, fixedMask.Length - 4);
                finalMask = @"(\..*)?" + finalMask;
            }

            // * becomes any run, and ? becomes at most one non-dot character, matched ignoring
            // case; e.g. "file?.txt" matches both "file.txt" and "file1.txt".
            const string x = @"\*", xReplace = ".*";
            const string y = @"\?", yReplace = @"[^.]?";
            const RegexOptions regexOptions = RegexOptions.IgnoreCase;

            // E.g. "*.txt" ends here as ^.*\.txt$ with the plain $ tail.
            var regex = fixedMask.Replace(x, xReplace).Replace(y, yReplace) + finalMask;
            return Regex.IsMatch(fileName, regex, regexOptions);
        }

        /// <summary>
        /// Normalizes the path.
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>Normalized path</returns>
        private static string NormalizePath(string path)
        {
            // Null or whitespace comes back unchanged; otherwise trailing separators are trimmed,
            // so @"C:\a\" and @"C:\a" normalize alike.
            if (!string.IsNullOrWhiteSpace(path))
            {
                return Path.GetFullPath(path)
                    .TrimEnd(Path.DirectorySeparatorChar);
            }

            return path;
        }

        /// <summary>
        /// Replaces DirectorySeparatorChar
        /// </summary>
        /// <param name="path">Path</param>
        private static string ReplaceDirectorySeparatorChar(string path)
        {
            // The conversion applies only under UnixPath; forward slashes are never touched.
            if (UnixPath)
            {
                return path.Replace('\\', Path.DirectorySeparatorChar);
            }
            return path;
        }
        #endregion
    }

    /// <summary>
    /// Path comparer
    /// </summary>
    public class PathComparer : IComparer<string>, IEqualityComparer<string>
    {
        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="path1">Path 1</param>
        /// <param name="path2">Path 2</param>
        public int Compare(string path1, string path2)
        {
            // Delegates to the textual, case-insensitive ordering.
            return PathUtils.Compare(path1, path2);
        }

        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="path1">Path 1</param>
        /// <param name="path2">Path 2</param>
        public bool Equals(string path1, string path2)
        {
            // Delegates to the normalized equality, so two empty or null paths are not equal.
            return PathUtils.Equals(path1, path2);
        }

        /// <summary>
        /// Gets the hash code of the object
        /// </summary>
        /// <param name="obj">Object</param>
        public int GetHashCode(string obj)
        {
            // Null or whitespace hashes to 0 rather than reaching GetFullPath.
            if (string.IsNullOrWhiteSpace(obj))
            {
                return 0;
            }
            // Hashes the same full, trimmed, case-insensitive form that Equals compares, so paths
            // that compare equal hash alike.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(Path.GetFullPath(obj).TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}
