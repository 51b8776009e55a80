using UnityEngine;

/// <summary>
/// Loads an asset by its path under Resources, looking first in the downloaded asset bundle that
/// BundleResource names for the path when the asset may come from a bundle.
/// </summary>
public static class ResourceLoader
{
	public enum LoadType
	{
		Local,
		Bundle,
		BundleAndLocal
	}

	public static T Load<T>(string path, bool useBundle = true, bool bundleOnly = false) where T : Object
	{
		return Load<T>(path, bundleOnly ? LoadType.Bundle : (useBundle ? LoadType.BundleAndLocal : LoadType.Local));
	}

	public static T Load<T>(string path, LoadType type) where T : Object
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		// BundleResource falls back to Resources while the bundle is not downloaded yet.
		T result = (type == LoadType.Local) ? Resources.Load<T>(path) : BundleResource.Load(path, typeof(T)) as T;
		if (result == null)
		{
			DebugUtils.LogWarning("ResourceLoader: not found " + path);
		}
		return result;
	}

	public static T[] LoadAll<T>(string path, LoadType type) where T : Object
	{
		return Resources.LoadAll<T>(path);
	}

	public static void Unload()
	{
		BundleResource.UnloadUnusedAssets();
	}
}
