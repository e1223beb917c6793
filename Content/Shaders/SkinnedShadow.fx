// Placeholder: skinned player shadow effect, the player's shape flattened onto the floor (Y = 0). Unlit, GLSL below;
// parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];

float4 VS(float4 position : POSITION0, float4 indices : BLENDINDICES0, float4 weights : BLENDWEIGHT0) : POSITION0
{
    float4x4 skin = Bones[indices.x] * weights.x + Bones[indices.y] * weights.y + Bones[indices.z] * weights.z + Bones[indices.w] * weights.w;
    float4 world = mul(mul(position, offset), skin);
    world.y = 0.02;
    return mul(world, mViewProjection);
}

float4 PS() : COLOR0
{
    return float4(0, 0, 0, 0.5);
}

technique SkinnedShadow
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
attribute vec4 BLENDINDICES0;
attribute vec4 BLENDWEIGHT0;
void main()
{
	vec4 p = MUL(POSITION0, offset, 0);
	ivec4 b = ivec4(BLENDINDICES0) * 4;
	p = MUL(p, Bones, b.x) * BLENDWEIGHT0.x + MUL(p, Bones, b.y) * BLENDWEIGHT0.y
		+ MUL(p, Bones, b.z) * BLENDWEIGHT0.z + MUL(p, Bones, b.w) * BLENDWEIGHT0.w;
	p.y = 0.02;
	gl_Position = Fixup(MUL(p, mViewProjection, 0));
}
*/

/*glsl PS
void main()
{
	gl_FragColor = vec4(0.0, 0.0, 0.0, 0.5);
}
*/
