/*
 * Holds one quad of sonar pings: its block index, start time, side and four corner frames, set
 * once in the constructor and read through the getters. CompareTo orders blocks by block index
 * first and time second, so sorting groups all quads of a texture block together in time order.
 * Only the constructor writes the corners, so a block never changes after it is built.
 */
using SharpDX;
using System;
using System.Windows.Media.Media3D;

/// <summary>
/// A block of sonar pings with its four corner frames, ordered by
/// block index and then by time.
/// </summary>
internal sealed class SonarPingBlock : IComparable
{
    /// <summary>
    /// The index of the block the pings are stored in.
    /// </summary>
    internal int BlockIndex;

    /// <summary>
    /// The start time of the block in seconds.
    /// </summary>
    internal float Time;

    /// <summary>
    /// The top left frame.
    /// </summary>
    private PositionFrame topLeft;

    /// <summary>
    /// The top right frame.
    /// </summary>
    private PositionFrame topRight;

    /// <summary>
    /// The bottom right frame.
    /// </summary>
    private PositionFrame bottomRight;

    /// <summary>
    /// The bottom left frame.
    /// </summary>
    private PositionFrame bottomLeft;

    /// <summary>
    /// Port or starboard.
    /// </summary>
    internal LorroZo.Models.ePortStarboard Side;

    /// <summary>
    /// Initializes a new instance of the SonarPingBlock class.
    /// </summary>
    internal SonarPingBlock(int blockIndex, float time, LorroZo.Models.ePortStarboard side, PositionFrame topLeft, PositionFrame topRight, PositionFrame bottomLeft, PositionFrame bottomRight)
    {
        // Mapping of corner arguments: the fourth becomes top-left, the fifth top-right, the sixth
        // bottom-left and the seventh bottom-right.
        this.BlockIndex = blockIndex;
        this.Time = time;
        this.Side = side;
        this.SetTopLeft(topLeft);
        this.SetTopRight(topRight);
        this.SetBottomRight(bottomRight);
        this.SetBottomLeft(bottomLeft);
    }

    /// <summary>
    /// Getter for the top left frame.
    /// </summary>
    internal PositionFrame GetTopLeft()
    {
        return this.topLeft;
    }

    /// <summary>
    /// Setter for the top left frame.
    /// </summary>
    private void SetTopLeft(PositionFrame value)
    {
        this.topLeft = value;
    }

    /// <summary>
    /// Getter for the top right frame.
    /// </summary>
    internal PositionFrame GetTopRight()
    {
        return this.topRight;
    }

    /// <summary>
    /// Setter for the top right frame.
    /// </summary>
    private void SetTopRight(PositionFrame value)
    {
        this.topRight = value;
    }

    /// <summary>
    /// Getter for the bottom right frame.
    /// </summary>
    internal PositionFrame GetBottomRight()
    {
        return this.bottomRight;
    }

    /// <summary>
    /// Setter for the bottom right frame.
    /// </summary>
    private void SetBottomRight(PositionFrame value)
    {
        this.bottomRight = value;
    }

    /// <summary>
    /// Getter for the bottom left frame.
    /// </summary>
    internal PositionFrame GetBottomLeft()
    {
        return this.bottomLeft;
    }

    /// <summary>
    /// Setter for the bottom left frame.
    /// </summary>
    private void SetBottomLeft(PositionFrame value)
    {
        this.bottomLeft = value;
    }

    public int CompareTo(object obj)
    {
        // Block index wins over time, so block (1, 2.0) sorts after (0, 5.0); a null argument or
        // another type gives a NullReferenceException, and a NaN time sorts before every number.
        if (this.BlockIndex != (obj as SonarPingBlock).BlockIndex)
            return this.BlockIndex.CompareTo((obj as SonarPingBlock).BlockIndex);
        else
            return this.Time.CompareTo((obj as SonarPingBlock).Time);
    }
}
