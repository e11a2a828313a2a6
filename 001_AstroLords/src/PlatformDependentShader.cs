/*
 * Uses the resolved PlatformDependent2 setting to choose which shader the renderer's shared
 * material uses.
 */
using UnityEngine;

public class PlatformDependentShader : PlatformDependent2
{
	[SerializeField] private Shader _shaderTrue;
	[SerializeField] private Shader _shaderFalse;
	[SerializeField] private Renderer _renderer;
	
	protected override void SetSetting(bool enabled)
	{
		_renderer.sharedMaterial.shader = enabled ? _shaderTrue : _shaderFalse;
	}
}
