/*
 * Shared constants for the web services: content types, HTTP method names, the default index file
 * name, gzip header names, and separator characters for request bodies and URLs.
 */
using System.Text;

namespace ObvaVex.Commissioning.WebServices
{
	public class Constants
	{
		//HTTP constants
		public const string JSON_CONTENT_TYPE = "application/json";
		public const string PDF_CONTENT_TYPE = "application/pdf";
		public const string CSV_CONTENT_TYPE = "text/csv";
		public const string POST_METHOD = "POST";
		public const string GET_METHOD = "GET";
		public const string INDEX_FILE_NAME = "index.htm";
		public const string GZIP = "gzip";
		public const string CONTENT_ENCODING = "Content-Encoding";
		public const string ACCEPT_ENCODING = "Accept-Encoding";
		public const char BODY_SEPARATOR = '&';
		public const char BASE_URL_SEPARATOR = '?';
	}
}
