/// <summary>
/// Array helpers.
/// </summary>
public static class ArrayUtil
{
	/// <summary>
	/// Shuffles the array in place (Fisher-Yates, with the engine's random numbers) and returns it.
	/// </summary>
	public static T[] ShuffleArray<T>(T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
		return array;
	}
}
