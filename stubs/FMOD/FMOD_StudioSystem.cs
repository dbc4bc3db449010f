// Stand-in for FMOD Studio's Unity integration: FMOD_StudioSystem makes event instances and plays
// one-shots. No sound comes out: each start and stop is logged to standard error and the playing
// events are kept in Playing, so a player or a test can see what the game would sound like.
using System;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;

public class FMOD_StudioSystem
{
	private static FMOD_StudioSystem s_Instance;
	public static FMOD_StudioSystem instance { get { return s_Instance ?? (s_Instance = new FMOD_StudioSystem()); } }

	public readonly List<EventInstance> Playing = new List<EventInstance>();

	public EventInstance GetEvent(FMODAsset asset)
	{
		return asset == null ? null : GetEvent(asset.path);
	}

	public EventInstance GetEvent(string path)
	{
		return new EventInstance(this, path);
	}

	public void PlayOneShot(FMODAsset asset, Vector3 position, float volume)
	{
		if (asset == null)
			return;
		EventInstance oneShot = GetEvent(asset);
		oneShot.setVolume(volume);
		oneShot.start();
		oneShot.release();
	}

	internal static void Log(string what, EventInstance instance)
	{
		Console.Error.WriteLine("[FMOD] " + what + " " + instance.Path + " volume " + instance.Volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
	}
}
