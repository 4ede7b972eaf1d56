/*
 * Declares plain enums for stage team, sex, face type and damage type, each with no explicit
 * values.
 */
using UnityEngine;

namespace RenriRen.VoxelRobot
{
    public enum StageTeam
    {
        None,
        Player,
        Enemy
    }

    public enum StageSex
    {
        Unknown,
        Male,
        Female
    }

    public enum FaceType
    {
        Normal,
        Smile,
        Awkward
    }

    /// <summary>
    /// A separate type from GameManager.AttackTypes, which Weapon passes when dealing damage.
    /// </summary>
    public enum DamageType
    {
        Physics,
        Fire,
        Ice,
        Elec,
        Radiation
    }
}
