/*
 * Holds a source's JSON data through Json.NET: a root object, an array of rows, the source text
 * and a loaded flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal class ProjectSource : IDisposableView
{
	private JObject root;

	private JArray rows;

	private string sourceText;

	private bool isLoaded;

	internal JObject Root { get; set; }

	internal JArray Rows { get; set; }

	private string SourceText { get; set; }

	private bool IsLoaded { get; set; }
}
