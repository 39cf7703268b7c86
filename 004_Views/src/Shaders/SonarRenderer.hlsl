// SonarRenderer (resource 535852503): the sonar image of the older renderer, drawn from PositionFrame
// vertices like SonarShaderRenderer's (moved by Transform; across a row, along the rows, slice;
// time; the range at either end of a row). PS spans the colour range over the colour map; PSAutoGain
// first looks the value up in the gain table for its range; PSScanline shows the spanned value in
// grey. The entry points (VS, PS, PSAutoGain, PSScanline), profiles and semantics that the C# passes
// to the compiler are hidden strings, so compiling depends on them.

cbuffer Transform : register(b0)   // TransformConstants
{
    float4x4 Transform;
    float Blend;        // weight of the finer tile level
    float2 Centre;
    float ColorMin;     // the values the colour map spans
    float ColorMax;
    float Reserved6;
    float LimitMin;
    float LimitMax;
    float Factor;
    int Reserved10;
    int Reserved11;
    float Reserved12;
    int2 PixelSize;
    int2 Padding;
};

cbuffer Sweep : register(b1)   // Bounds3D
{
    float MinX;
    float MinY;
    float GainRange;    // metres the gain table covers
    float MaxX;
    float MaxY;
    float3 SweepPadding;
};

Texture2DArray Tiles : register(t0);
Texture2DArray FinerTiles : register(t1);
Texture1D GainTable : register(t2);    // 256 values for each range band, band after band
Texture1D ColorMap : register(t3);
SamplerState TileSampler : register(s0);
SamplerState GainSampler : register(s2);
SamplerState ColorMapSampler : register(s3);

struct VertexInput
{
    float4 Position : POSITION;
    float3 Texture : TEXCOORD0;
    float2 Ranges : TEXCOORD1;
    float Time : TEXCOORD2;
};

struct PixelInput
{
    float4 Position : SV_POSITION;
    float3 Texture : TEXCOORD0;
    float Range : TEXCOORD1;
};

PixelInput VS(VertexInput input)
{
    PixelInput output;
    output.Position = float4(mul(input.Position, Transform).xy, 0, 1);
    output.Texture = input.Texture;
    output.Range = lerp(input.Ranges.x, input.Ranges.y, input.Texture.x);
    return output;
}

float Sampled(PixelInput input)
{
    return lerp(Tiles.Sample(TileSampler, input.Texture).r, FinerTiles.Sample(TileSampler, input.Texture).r, Blend);
}

float Spanned(float value)
{
    return saturate((value - ColorMin) / (ColorMax - ColorMin));
}

float4 PS(PixelInput input) : SV_TARGET
{
    return ColorMap.Sample(ColorMapSampler, Spanned(Sampled(input)));
}

float4 PSAutoGain(PixelInput input) : SV_TARGET
{
    uint width;
    GainTable.GetDimensions(width);
    float value = Sampled(input);
    if (width >= 256 && GainRange > 0)
    {
        float bands = width / 256;
        float band = min(floor(saturate(input.Range / GainRange) * bands), bands - 1);
        value = GainTable.SampleLevel(GainSampler, (band * 256 + value * 255 + 0.5) / width, 0).r;
    }
    return ColorMap.Sample(ColorMapSampler, Spanned(value));
}

float4 PSScanline(PixelInput input) : SV_TARGET
{
    float value = Spanned(Sampled(input));
    return float4(value, value, value, 1);
}
