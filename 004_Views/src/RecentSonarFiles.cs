/*
 * Orders sonar segments from most to least recently used in a linked list. MoveToFront puts a
 * segment at the head, first removing any earlier copy so each segment appears once. TakeLast
 * returns the least recently used segment from the tail and can remove it.
 */
using System.Collections.Generic;
using LorroZo.Models.Sonar;

/// <summary>
///   A most recently used list of sonar segments.
/// </summary>
internal sealed class RecentSonarFiles
{
  private LinkedList<SonarFileIndexEntry> mru; // this is the most recently used list

  #region Private Methods

  private LinkedList<SonarFileIndexEntry> _mru
  {
    get
    {
      if (this.mru == null)
      {
        this.mru = new LinkedList<SonarFileIndexEntry>();
      }
      return this.mru;
    }
  }

  #endregion

  #region Public Methods

  internal SonarFileIndexEntry TakeLast(bool remove)
  {
    if (_mru.Count > 0)
    {
      SonarFileIndexEntry segment = this._mru.Last.Value;
      if (remove)
      {
        _mru.RemoveLast();
      }
      return segment;
    }
    // An empty list yields null.
    return null;
  }

  internal void MoveToFront(SonarFileIndexEntry segment)
  {
    if (this._mru.Contains(segment))
    {
      this._mru.Remove(segment);
    }
    this._mru.AddFirst(segment);

  }
  public void Clear()
  {
    this._mru.Clear();
  }


  #endregion

}
