/*
 * Declares the HTTP verbs and content-type choices for HTTP request code.
 */
using ICSharpCode.SharpZipLib.Zip;

public enum HttpVerb { Get, Post }
public enum HttpContentType { Json, Binary, Text, Form }
