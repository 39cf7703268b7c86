/*
 * Splits a count of slices into blocks of 512 and maps a slice position to its block and its
 * offset inside that block.
 */
using System.Collections.Generic;

internal sealed class TileGrid
{
    private List<int> blockOffsets;
    private int size;
    private int blockCount;
    internal TileGrid(int size)
    {
        this.size = size;
        SetBlockCount(CalculateBlockCount(size));
    }
    internal List<int> GetBlockOffsets()
    {
        return blockOffsets;
    }
    internal void SetBlockOffsets(List<int> value)
    {
        blockOffsets = value;
    }
    internal int GetBlockCount()
    {
        return blockCount;
    }
    private void SetBlockCount(int value)
    {
        blockCount = value;
    }
    internal int GetBlockIndex(float position)
    {
        return (int)(position / 512f);
    }
    internal int GetOffsetInBlock(float position)
    {
        // Fractions are dropped: position 1030.7 gives block 2 and offset 6.
        return (int)(position - (int)(position / 512f) * 512);
    }
    private int CalculateBlockCount(int count)
    {
        // Rounds up: 1300 gives 3 blocks, 1024 gives 2 and 0 gives 0.
        int blocks = count / 512;
        if (count % 512 != 0)
        {
            blocks++;
        }
        return blocks;
    }
}
