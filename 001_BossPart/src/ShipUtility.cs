using UnityEngine;

/// <summary>
/// Ship rendering helpers.
/// </summary>
public static class ShipUtility
{
	// Toon shader with outline and alpha; SetAlpha fades ships through it.
	public const string ShipShaderName = "Toon/Transparent Outline";

	/// <summary>
	/// Puts every renderer under ship on the ship shader, keeping each material's textures,
	/// except objects whose ShipConfig turns the change off.
	/// </summary>
	public static void ChangeShader(GameObject ship)
	{
		if (ship == null)
		{
			return;
		}
		Shader shader = Shader.Find(ShipShaderName);
		foreach (Renderer renderer in ship.GetComponentsInChildren<Renderer>(true))
		{
			ShipConfig config = renderer.GetComponent<ShipConfig>();
			if (config != null && !config.UseChangeShader)
			{
				continue;
			}
			renderer.material.shader = shader;
		}
	}
}
