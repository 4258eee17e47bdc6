/*
 * Drives FBPictureCache from an IMGUI test screen, using fake loaders that finish only when told
 * to. Start installs the test factory and sets MAX_OUTSTANDING to 5 before creating the cache.
 * Each OnGUI pass offers buttons to queue a new URL, finish an outstanding loader, cancel a
 * request and toggle stepping.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestFbCache : MonoBehaviour
{
	FBPictureCache cache;

	public class TestPictureLoader : IPictureLoader
	{
		public TestPictureLoader()
		{
		}
		public TestPictureLoader(string imageURL)
			:base(imageURL)
		{
		}

		/// <summary>
		/// Positive while pending; BeginLoad sets it to 1 and nothing counts it down, so only
		/// Complete or Cancel ends a load.
		/// </summary>
		float remainTime = 0;
		public override bool isLoading { get { return remainTime > 0; } }
		public override void Cancel()
		{
			remainTime = 0;
		}
		protected override bool BeginLoad()
		{
			remainTime = 1.0f;
			return true;
		}
		public override bool UpdadeLoading()
		{
			return remainTime > 0;
		}
		public void Complete()
		{
			remainTime = 0;
		}
	}

	public class Factory : PictureLoaderFactory
	{
		public Factory()
		{
		}
		public IPictureLoader create() { return new TestPictureLoader(); }
		public IPictureLoader create(string imageURL) { return new TestPictureLoader(imageURL); }
	}

	int idx = 0;
	HashSet<string> loading;
	/// <summary>
	/// When true, Update skips cache.UpdateState and the Update State button advances the cache one
	/// call per click.
	/// </summary>
	bool step = false;

	void Update()
	{
		if(!step)
		{
			cache.UpdateState();
		}
	}

	void Start()
	{
		loading = new HashSet<string>();
		FBPictureCache._factory = new Factory();
		FBPictureCache.MAX_OUTSTANDING = 5;
		cache = new FBPictureCache();
	}

	void OnLoaded(string id, Texture2D texture)
	{
		Debug.Log("Loaded " + id);
		loading.Remove(id);
	}
	void OnGUI()
	{
		if(GUILayout.Button("Add Work"))
		{
			idx++;
			var imageURL = "TEST-URL-" + idx;
			loading.Add(imageURL);
			Texture2D texture;
			cache.Load(imageURL, OnLoaded, out texture);
		}

		var loadingRoot = cache.GetOutstanding();
		var loadingCurr = loadingRoot.next;
		// The outstanding loaders form a ring with the root as sentinel, so the walk ends on
		// returning to it.
		while(!object.ReferenceEquals(loadingRoot, loadingCurr))
		{
			if(GUILayout.Button("Finish " + loadingCurr.myURL))
			{
				(loadingCurr as TestPictureLoader).Complete();
			}
			loadingCurr = loadingCurr.next;
		}

		foreach(var pair in loading)
		{
			if(GUILayout.Button("Delete " + pair))
			{
				cache.Cancel(pair, OnLoaded);
				loading.Remove(pair);
				// Leaving at once avoids continuing a foreach over a set that was just modified.
				break;
			}
		}

		if(GUILayout.Button("Step"))
		{
			step = !step;
		}
		if(step && GUILayout.Button("Update State"))
		{
			cache.UpdateState();
		}
		loadingRoot = cache.GetOutstanding();
		loadingCurr = loadingRoot.next;
		GUILayout.BeginHorizontal();
		while(!object.ReferenceEquals(loadingRoot, loadingCurr))
		{
			GUILayout.Label(loadingCurr.myURL);
			loadingCurr = loadingCurr.next;
		}
		GUILayout.EndHorizontal();
	}
}
