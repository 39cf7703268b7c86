// TileRenderer (resource 535852298): draws one slice of a tile level into the same slice of the
// next, smaller level through a quad over the whole target; the linear sampler averages the texels
// that each smaller texel covers. The entry points (VS, PS), profiles and semantics that the C#
// passes to the compiler are hidden strings, so compiling depends on them.

Texture2DArray Source : register(t0);   // a view of the one slice
SamplerState LinearSampler : register(s0);

struct VertexInput
{
    float4 Position : POSITION;
    float2 Texture : TEXCOORD0;
};

struct PixelInput
{
    float4 Position : SV_POSITION;
    float2 Texture : TEXCOORD0;
};

PixelInput VS(VertexInput input)
{
    PixelInput output;
    output.Position = input.Position;
    output.Texture = input.Texture;
    return output;
}

float4 PS(PixelInput input) : SV_TARGET
{
    float value = Source.Sample(LinearSampler, float3(input.Texture, 0)).r;
    return float4(value, value, value, 1);
}
