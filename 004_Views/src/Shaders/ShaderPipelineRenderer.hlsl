// ShaderPipelineRenderer (resource 535849578): instanced discs. Each instance places the circle mesh
// (radius 1) at its centre, the sprite's world matrix scales and moves it into the view, and its
// layer picks the colour from the ramp. The entry points (VS, PS), profiles and semantics that the
// C# passes to the compiler are hidden strings, so compiling depends on them.

cbuffer Sprite : register(b0)
{
    float4x4 World;
    float4x4 TextureMatrix;
};

cbuffer View : register(b1)
{
    float2 ViewSize;   // pixels
    float2 ViewPadding;
};

Texture1D Ramp : register(t0);
SamplerState RampSampler : register(s0);

struct VertexInput
{
    float4 Corner : POSITION;      // per vertex: the circle mesh
    float4 Centre : INSTANCE0;     // per instance
    float Layer : INSTANCE1;       // 0..1 along the ramp
};

struct PixelInput
{
    float4 Position : SV_POSITION;
    float Layer : TEXCOORD0;
};

PixelInput VS(VertexInput input)
{
    PixelInput output;
    output.Position = mul(float4(input.Centre.xy + input.Corner.xy, input.Centre.z, 1), World);
    output.Layer = input.Layer;
    return output;
}

float4 PS(PixelInput input) : SV_TARGET
{
    return Ramp.Sample(RampSampler, input.Layer);
}
