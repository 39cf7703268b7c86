// SonarShaderRenderer (resource 535849698): the sonar image, the plot's waterfall and the map's
// side-scan mosaic. A PositionFrame vertex carries its place (moved by Transform), where it samples
// the rows (across a row, along the rows, slice of the block's tile arrays), its time and the range
// at either end of a row. Each pixel blends the two tile levels, mixes in the auto gain for its
// range, spans the value window with gamma, and takes its colour from the palette, scaled by the
// intensity (premultiplied, so the clear colour shows where nothing is drawn). Where strips overlap
// the depth test keeps the earliest, the latest or the closest to the track (DisplayMode). The entry
// points (VS, PS), profiles and semantics that the C# passes to the compiler are hidden strings, so
// compiling depends on them.

cbuffer Transform : register(b0)   // TransformConstants
{
    float4x4 Transform;
    float Blend;        // weight of the finer tile level
    float Reserved2;
    float Reserved3;
    float Intensity;
    float WindowMin;    // the values the palette spans
    float WindowMax;
    float ValueMin;
    float ValueMax;
    float Gamma;
    int DisplayMode;    // eSidescanDisplayMode: Earliest, Latest, Closest
    int LogMode;
    float GainMix;      // how much of the auto gain
    int2 Origin;
    int2 Padding;
};

cbuffer Sweep : register(b1)   // SweepConstants
{
    float TimeMin;      // seconds
    float RangeMin;     // metres
    float GainRange;    // metres the gain table covers
    float TimeMax;
    float RangeMax;
    float3 SweepPadding;
};

Texture2DArray Tiles : register(t0);
Texture2DArray FinerTiles : register(t1);
Texture1D GainTable : register(t3);    // 256 values for each range band, band after band
Texture1D Palette : register(t4);
SamplerState TileSampler : register(s0);
SamplerState GainSampler : register(s3);
SamplerState PaletteSampler : register(s4);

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
    float range = lerp(input.Ranges.x, input.Ranges.y, input.Texture.x);
    float time = saturate((input.Time - TimeMin) / max(TimeMax - TimeMin, 1e-6));
    float distance = saturate((range - RangeMin) / max(RangeMax - RangeMin, 1e-6));
    float depth = DisplayMode == 0 ? time : (DisplayMode == 1 ? 1 - time : distance);
    output.Position = float4(mul(input.Position, Transform).xy, depth * 0.99, 1);
    output.Texture = input.Texture;
    output.Range = range;
    return output;
}

float Gained(float value, float range)
{
    uint width;
    GainTable.GetDimensions(width);
    if (width < 256 || GainRange <= 0)
        return value;
    float bands = width / 256;
    float band = min(floor(saturate(range / GainRange) * bands), bands - 1);
    return GainTable.SampleLevel(GainSampler, (band * 256 + value * 255 + 0.5) / width, 0).r;
}

float4 PS(PixelInput input) : SV_TARGET
{
    float value = lerp(Tiles.Sample(TileSampler, input.Texture).r, FinerTiles.Sample(TileSampler, input.Texture).r, Blend);
    value = lerp(value, Gained(value, input.Range), GainMix);
    if (LogMode != 0)
        value = log10(1 + 9 * value);
    value = pow(saturate((value - WindowMin) / (WindowMax - WindowMin)), Gamma);
    float4 colour = Palette.Sample(PaletteSampler, value);
    return float4(colour.rgb, 1) * colour.a * Intensity;
}
