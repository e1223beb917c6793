// Placeholder: SpriteBatch pixel shader that tints the two colour masks (s0 = batch texture, s1 = Textures[1]).
// Only a pixel shader, so SpriteBatch's own vertex shader stays. Unlit, GLSL below (s1 bound to slot 1 by layout, so
// the effect leaves the slot the game fills as it is).
float4 Color1;
float4 Color2;
sampler s0 : register(s0);
sampler s1 : register(s1);

float4 PS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    return (tex2D(s0, texCoord) * Color1 + tex2D(s1, texCoord) * Color2) * color;
}

technique customColor
{
    pass P0
    {
        PixelShader = compile ps_2_0 PS();
    }
}

/*glsl PS
#extension GL_ARB_shading_language_420pack : require
uniform vec4 Color1;
uniform vec4 Color2;
uniform sampler2D s0;
layout(binding = 1) uniform sampler2D s1;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	gl_FragColor = (texture2D(s0, vTexCoord0.xy) * Color1 + texture2D(s1, vTexCoord0.xy) * Color2) * vFrontColor;
}
*/
