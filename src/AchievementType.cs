/*
 * Serializable int-backed enum with two members, t1 as 0 and t2 as 1.
 */
using System;

[Serializable()]
public enum AchievementType : int { t1, t2 }
