// Placeholder: skinned transparent meshes (vizor, stick net). Unlit, GLSL below; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];
texture Texture;
sampler TextureSampler = sampler_state { Texture = <Texture>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(float4 position : POSITION0, float2 texCoord : TEXCOORD0, float4 indices : BLENDINDICES0, float4 weights : BLENDWEIGHT0)
{
    VSOutput output;
    float4x4 skin = Bones[indices.x] * weights.x + Bones[indices.y] * weights.y + Bones[indices.z] * weights.z + Bones[indices.w] * weights.w;
    output.Position = mul(mul(mul(position, offset), skin), mViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord);
}

technique SkinnedTransparent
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
