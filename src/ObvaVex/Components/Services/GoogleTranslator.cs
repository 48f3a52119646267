using System;
using System.Net;
using System.Text;
using ObvaVex.Components.Entities;
using ObvaVex.Utils;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Provides a way for the Google Translator
	/// </summary>
	public class GoogleTranslator : ServicesEntity, ITranslator
	{
		/// <summary>
		/// The minimum delay time between requests
		/// </summary>
		private const int MIN_DELAY = 100;

		/// <summary>
		/// The random generator for the delay of the next wait
		/// </summary>
		private Random random = new Random();

		/// <summary>
		/// Initializes a new instance of the <see cref="GoogleTranslator"/> class
		/// </summary>
		public GoogleTranslator()
		{
		}

		/// <summary>
		/// Translates a text from a source language to a target language
		/// </summary>
		/// <param name="text">The source text</param>
		/// <param name="sourceLanguage">The language of the source text</param>
		/// <param name="targetLanguage">The language of the destination text</param>
		/// <returns>The translated string</returns>
		public string Translate(string text, string sourceLanguage, string targetLanguage)
		{
			if (!string.Equals(sourceLanguage, targetLanguage))
			{
				// Gets the translated text
				var finalText = this.TranslateText(text, sourceLanguage, targetLanguage);

				// Adds a delay for the next call
				TaskUtils.Delay(this.random.Next(MIN_DELAY) + MIN_DELAY);
				return finalText;
			}

			return text;
		}

		/// <summary>
		/// Translates the specified text
		/// </summary>
		/// <param name="text">The text to translate</param>
		/// <param name="sourceLanguage">The language source</param>
		/// <param name="targetLanguage">The target language</param>
		/// <returns>The translated text</returns>
		private string TranslateText(string text, string sourceLanguage, string targetLanguage)
		{
			var value = WebUtility.UrlEncode(text);

			var requestString = new StringBuilder("https://translate.google.com/?hl=en");
			requestString.Append("&text=").Append(value);
			requestString.Append("&sl=").Append(sourceLanguage.ToLower());
			requestString.Append("&tl=").Append(targetLanguage.ToLower());

			string htmlResult = null;
			try
			{
				using (var wc = new WebClient
				{
					Encoding = Encoding.UTF8,
					Headers =
					{
						{ HttpRequestHeader.UserAgent, "Mozilla/5.0" },
						{ HttpRequestHeader.AcceptCharset, "UTF-8" }
					}
				})
				{
					htmlResult = wc.DownloadString(requestString.ToString());
				}
			}
			catch (Exception ex)
			{
				LoggerService.Error($"URL='{requestString}'", ex);
			}

			if (string.IsNullOrEmpty(htmlResult))
			{
				return text;
			}

			var startIndex = htmlResult.IndexOf("<span title=\"");
			if (startIndex < 0)
			{
				return text;
			}

			htmlResult = htmlResult.Substring(startIndex + "<span title=\"".Length);
			htmlResult = htmlResult.Substring(htmlResult.IndexOf(">") + 1);
			var endIndex = htmlResult.IndexOf("</span>");
			if (endIndex < 0)
			{
				return text;
			}

			htmlResult = htmlResult.Substring(0, endIndex);
			return WebUtility.HtmlDecode(htmlResult);
		}
	}
}
