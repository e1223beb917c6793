// Placeholder: skinned player/goalie effect (opaque meshes). Unlit, GLSL below; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];
texture Texture;
texture NormalMap;
sampler TextureSampler = sampler_state { Texture = <Texture>; };
sampler NormalSampler = sampler_state { Texture = <NormalMap>; };

struct VSInput
{
    float4 Position : POSITION0;
    float3 Normal : NORMAL0;
    float2 TexCoord : TEXCOORD0;
    float4 BoneIndices : BLENDINDICES0;
    float4 BoneWeights : BLENDWEIGHT0;
};

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(VSInput input)
{
    VSOutput output;
    float4x4 skin = Bones[input.BoneIndices.x] * input.BoneWeights.x + Bones[input.BoneIndices.y] * input.BoneWeights.y + Bones[input.BoneIndices.z] * input.BoneWeights.z + Bones[input.BoneIndices.w] * input.BoneWeights.w;
    output.Position = mul(mul(mul(input.Position, offset), skin), mViewProjection);
    output.TexCoord = input.TexCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord) + tex2D(NormalSampler, input.TexCoord) * 0;
}

technique SkinnedModel
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}

/*glsl VS
uniform vec4 mViewProjection[4];
uniform vec4 offset[4];
uniform vec4 Bones[112];
attribute vec4 POSITION0;
attribute vec4 TEXCOORD0;
attribute vec4 BLENDINDICES0;
attribute vec4 BLENDWEIGHT0;
varying vec2 texCoord;
void main()
{
	vec4 p = MUL(POSITION0, offset, 0);
	ivec4 b = ivec4(BLENDINDICES0) * 4;
	p = MUL(p, Bones, b.x) * BLENDWEIGHT0.x + MUL(p, Bones, b.y) * BLENDWEIGHT0.y
		+ MUL(p, Bones, b.z) * BLENDWEIGHT0.z + MUL(p, Bones, b.w) * BLENDWEIGHT0.w;
	gl_Position = Fixup(MUL(p, mViewProjection, 0));
	texCoord = TEXCOORD0.xy;
}
*/
/*glsl PS
uniform sampler2D TextureSampler;
varying vec2 texCoord;
void main()
{
	gl_FragColor = texture2D(TextureSampler, texCoord);
}
*/
