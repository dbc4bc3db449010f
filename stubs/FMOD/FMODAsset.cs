// Stand-in for FMOD Studio's Unity integration: FMODAsset, a reference to a sound event by its path.
using System;

[Serializable]
public class FMODAsset
{
	public string path;
}
