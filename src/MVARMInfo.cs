using System;
using UnityEngine;
using RenriRen.VoxelRobot;

/// <summary>
/// The six axis-aligned face directions, positive and negative per axis.
/// </summary>
public enum MVFaceDir {
    XPos, XNeg, YPos, YNeg, ZPos, ZNeg
}

// Faces are collections of voxels
[Serializable] public struct MVFaceCollection {
    /// <summary>
    /// Color indices of the voxels stored as a three-dimensional grid.
    /// </summary>
    public byte[,,] colorIndices;
}

// Base voxel struct
[Serializable] public struct MVVoxel {
    /// <summary>
    /// Byte coordinates limit each axis to 0 to 255.
    /// </summary>
    public byte x, y, z;
    public byte colorIndex;
}
