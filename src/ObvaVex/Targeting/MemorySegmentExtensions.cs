/*
 * Maps memory segments to small integer codes through their position in one fixed list, classifies
 * segments as external or local, and converts to and from SegmentKind. The list order is the code
 * table, so inserting or reordering entries changes the codes of the segments that follow.
 */
using System.Linq;
using ObvaVex.Utils;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// Extension methods for <see cref="MemorySegment"/>.
	/// </summary>
	public static class MemorySegmentExtensions
	{
		#region Fields

		/// <summary>
		/// The list of available memory segments.
		/// </summary>
		public static readonly MemorySegment[] Segments = new MemorySegment[]
		{
			MemorySegment.Global,
			MemorySegment.Retain,
			MemorySegment.Persistent,
			MemorySegment.Input,
			MemorySegment.Output,
			MemorySegment.Memory,
			MemorySegment.Static,
			MemorySegment.Constant,
			MemorySegment.Local,
			MemorySegment.Member
		};

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the numerical code to identify this segment.
		/// </summary>
		/// <param name="segment">The current segment.</param>
		/// <returns>The numerical code, -1 if fails.</returns>
		public static int GetCode(this MemorySegment segment)
		{
			// The code is the segment's position in Segments, for example Global 0 and Member 9.
			// Return is not in the list, so it has no position.
			return Segments.IndexOf(segment);
		}

		/// <summary>
		/// Gets the segment from the numerical code.
		/// </summary>
		/// <param name="code">The numerical code.</param>
		/// <returns>The memory segment.</returns>
		public static MemorySegment GetSegment(int code)
		{
			// A code outside 0 to 9 throws IndexOutOfRangeException from the array access.
			return Segments[code];
		}

		/// <summary>
		/// Determines whether this memory segment is external.
		/// </summary>
		/// <param name="segment">This instance.</param>
		/// <returns>True if the segment is external; otherwise false.</returns>
		public static bool IsExternal(this MemorySegment segment)
		{
			// Only Input, Output and Memory count as external; every other segment falls through
			// to false.
			switch (segment)
			{
				case MemorySegment.Input:
				case MemorySegment.Output:
				case MemorySegment.Memory: return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether this memory segment is local.
		/// </summary>
		/// <param name="segment">This instance.</param>
		/// <returns>True if the memory segment is local; otherwise false.</returns>
		public static bool IsLocal(this MemorySegment segment)
		{
			// Return is local even though it has no code in Segments.
			if (segment == MemorySegment.Local || segment == MemorySegment.Member || segment == MemorySegment.Return || segment == MemorySegment.Static)
				return true;

			return false;
		}

		/// <summary>
		/// Converts a segment kind to a memory segment.
		/// </summary>
		/// <param name="segment">The kind of memory.</param>
		/// <returns>The converted memory segment.</returns>
		public static MemorySegment ToMemorySegment(this SegmentKind segment)
		{
			// Only six kinds have a segment; anything else becomes None. Persistent, Static, Local
			// and Member can never be produced here.
			switch (segment)
			{
				case SegmentKind.Constant: return MemorySegment.Constant;
				case SegmentKind.Global: return MemorySegment.Global;
				case SegmentKind.Input: return MemorySegment.Input;
				case SegmentKind.Memory: return MemorySegment.Memory;
				case SegmentKind.Output: return MemorySegment.Output;
				case SegmentKind.Retain: return MemorySegment.Retain;
				default: return MemorySegment.None;
			}
		}

		/// <summary>
		/// Converts a memory segment to a segment kind.
		/// </summary>
		/// <param name="segment">The memory segment.</param>
		/// <returns>The converted segment kind.</returns>
		public static SegmentKind ToSegmentKind(this MemorySegment segment)
		{
			// Persistent and Retain both map to Retain, so Persistent turns into Retain after a
			// round trip through SegmentKind. Static, Local, Member, Return and None give Invalid.
			switch (segment)
			{
				case MemorySegment.Constant: return SegmentKind.Constant;
				case MemorySegment.Global: return SegmentKind.Global;
				case MemorySegment.Input: return SegmentKind.Input;
				case MemorySegment.Memory: return SegmentKind.Memory;
				case MemorySegment.Output: return SegmentKind.Output;
				case MemorySegment.Persistent:
				case MemorySegment.Retain: return SegmentKind.Retain;
			}

			return SegmentKind.Invalid;
		}

		/// <summary>
		/// Converts the segment into its textual representation.
		/// </summary>
		/// <param name="kind">The segment to convert to text.</param>
		/// <returns>The text representation of the segment.</returns>
		public static string ToText(this MemorySegment kind)
		{
			// Uses the enum member name in upper case, for example Global becomes "GLOBAL".
			return kind.ToString().ToUpperInvariant();
		}

		#endregion
	}
}
