/*
 * Lets a type restore its own state from a saved object of type SaveType.
 */
using UnityEngine;
using System.Xml.Serialization;
using FMOD.Studio;

public interface ISaveInfo<SaveType>
{
	void Load( SaveType _FromSave );
}
