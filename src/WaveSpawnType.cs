/*
 * Declares seven wave spawn kinds, numbered zero to six in declaration order, so reordering them
 * changes their underlying integer values.
 */
using UnityEngine;

public enum WaveSpawnType
{
    MOB_NORMAL,
    MOB_NORMAL_P,
    MOB_BOSS,
    MOB_BOSS_P,
    MOB_ROBOT_LV1,
    MOB_ROBOT_LV2,
    MOB_RANDOM_EXCEPT_ROBOT
}
