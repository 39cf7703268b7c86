// FullScreenBlitter (resource 535849634): the noise-reduction path of the tiles. It draws an R8
// image of pings into one slice of a tile array through a quad over the whole target, each texel
// the mean of its 3 x 3 neighbourhood, or of its 5 x 5 one with Wide set (two passes). The entry
// points (VS, PS), profiles and semantics that the C# passes to the compiler are hidden strings, so
// compiling depends on them.

cbuffer Blit : register(b0)
{
    int Width;   // of the image, in texels
    int Height;
    int Wide;
    int Reserved;
};

Texture2D Source : register(t0);
SamplerState PointSampler : register(s0);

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
    int radius = Wide != 0 ? 2 : 1;
    float2 texel = 1.0 / float2(Width, Height);
    float sum = 0;
    for (int y = -radius; y <= radius; y++)
        for (int x = -radius; x <= radius; x++)
            sum += Source.Sample(PointSampler, clamp(input.Texture + float2(x, y) * texel, 0.5 * texel, 1 - 0.5 * texel)).r;
    float value = sum / ((2 * radius + 1) * (2 * radius + 1));
    return float4(value, value, value, 1);
}
