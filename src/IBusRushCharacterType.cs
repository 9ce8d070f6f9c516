/*
 * Exposes one read-only CharacterType; its flags enum allows combined values.
 */
using UnityEngine;

public interface IBusRushCharacterType
{
	CharacterType characterType { get; }
}
