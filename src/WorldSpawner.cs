using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Core;
using CustomExtensions;
using UnityEngine;

#region Basic Data Types
[Serializable]
public class WorldObj
{
  [XmlAttribute("loc")]
  public Int32 gridIdx;
  [XmlAttribute("class")]
  public Int32 classIdx;
  /// <summary>
  /// Runtime-only flag that is never read from or written to XML.
  /// </summary>
  [System.Xml.Serialization.XmlIgnore]
  public bool disabled = false;
  public WorldObj (Int32 GridIndex, Int32 ClassIdx)
  {
    this.gridIdx = GridIndex;
    this.classIdx = ClassIdx;
  }
  public WorldObj()
  {
    this.gridIdx = 0;
    this.classIdx = 0;
  }
}
  
[Serializable]
public class ColorSerialized
{
  [System.Xml.Serialization.XmlAttribute("r")]
  public int r;
  [System.Xml.Serialization.XmlAttribute("g")]
  public int g;
  [System.Xml.Serialization.XmlAttribute("b")]
  public int b;
  [System.Xml.Serialization.XmlAttribute("a")]
  public int a;
  public ColorSerialized(int R, int G, int B, int A)
  {
    r = R;
    g = G;
    b = B;
    a = A;
  }
  public ColorSerialized()
  {
    r = 0;
    g = 0;
    b = 0;
    a = 0;
  }
  public Color ToColor()
  {
    // Maps 0–255 channels to Unity's 0–1, e.g. (255,128,0,255) becomes (1, 0.502, 0, 1).
    return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
  }
}

[System.Serializable]
public class ChunkSpawnPattern
{
  public static int SPAWNPATTERN_WIDTH = 64;
  /// <summary>
  /// 64 × 64 = 4096 entries, one per grid cell.
  /// </summary>
  public static int SPAWNPATTERN_COUNT = SPAWNPATTERN_WIDTH * SPAWNPATTERN_WIDTH;

  public List<WorldObj> spawnObjects = new List<WorldObj>();

  [System.Xml.Serialization.XmlAttribute("mMaxStage")]
  public int mMaxStage = -1;

  [System.Xml.Serialization.XmlAttribute("mMinStage")]
  public int mMinStage = 0;

  // The pattern that should be spawned next. Invalid if negative. Defined as 1+index of pattern because that's the default XML output.
  // Only for user input, real spawning should use nextPatternIdx, which uses the user input and converts it.
  [System.Xml.Serialization.XmlAttribute("NextPattern")]
  public int mNextPatternUserInput = -1;

  // The pattern that should be spawned next. Invalid if negative.
  public int nextPatternIdx
  {
    // NextPattern="3" gives index 2. The defaults of -1 and "0" give -2 and -1, both invalid.
    get { return mNextPatternUserInput - 1; }
  }

  [System.Xml.Serialization.XmlAttribute("StageFrequency")]
  public float mStageFrequency = 1.0f;

  [System.NonSerialized]
  [System.Xml.Serialization.XmlIgnore]
  public int[] mClassCounts;

  
  // How many times have we spawned each object in this pattern? May be used at post-fix stage.
  [System.NonSerialized]
  [System.Xml.Serialization.XmlIgnore]
  public byte[] mSpawnFootprint = new byte[SPAWNPATTERN_COUNT];
}

[System.Serializable]
public class SpawnPatternCollection
{
  /// <summary>
  /// Null until it is deserialized or assigned.
  /// </summary>
  public List<ChunkSpawnPattern> mPatterns; 
}

#endregion
