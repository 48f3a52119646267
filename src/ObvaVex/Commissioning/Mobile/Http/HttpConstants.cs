/*
 * String constants naming the HTTP methods POST, HEAD, GET, PUT and PATCH, for use as request
 * method names.
 */
using System;

namespace ObvaVex.Commissioning.Mobile.Http
{
    public static class HttpConstants
    {
        public const String HTTP_METHOD_POST = "POST";
        public const String HTTP_METHOD_HEAD = "HEAD";
        public const String HTTP_METHOD_GET = "GET";
        public const String HTTP_METHOD_PUT = "PUT";
        public const String HTTP_METHOD_PATCH = "PATCH";
    }
}
