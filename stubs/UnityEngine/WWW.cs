// Stand-in for Unity's WWW and WWWForm. Nothing leaves this machine: posts to the game's web backend go to its
// replacement in stubs/Backend, the Facebook graph's picture addresses are answered by a blank picture, and any other
// address fails as an unknown host. The answer comes on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields[fieldName] = value ?? "";
		public void AddField(string fieldName, int i) => fields[fieldName] = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public string url { get; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public Texture2D texture { get; private set; }
		public override bool keepWaiting => !isDone;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Engine.Later(() => Answer(form));
		}

		void Answer(WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				error = "<url> malformed";
			else if (Backend.GameBackend.Serves(uri))
				Backend.GameBackend.Post(uri, form?.fields ?? new Dictionary<string, string>());
			else if (form == null && Facebook.Unity.Graph.IsPicture(url))
				texture = new Texture2D(100, 100) { name = uri.AbsolutePath.Trim('/') };
			else error = "Could not resolve host: " + uri.Host;
			isDone = true;
		}

		public void Dispose() { }
	}
}
