/*
 * One threshold entry: impact speeds at or above MinImpactSpeed select SoundSetName.
 */
using System;
using UnityEngine;

[Serializable]
public class FImpactSoundInfo
{
	public string SoundSetName;
	public float MinImpactSpeed = 1.0f;
}
