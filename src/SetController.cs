/*
 * Data component on each set prefab loaded from Resources. SetCustomization and SetManager read
 * its animator, items, sounds and effects, and SetCustomization fills the hidden instance arrays
 * when it attaches items.
 */
using System.Collections.Generic;
using UnityEngine;
using BR.Attachment;

public class SetController : MonoBehaviour
{
    public CharacterCustomizationSet setType;
    public AnimatorOverrideController animator;
    public Avatar avatar;

    [Header("Items to attach")]
    public CharacterAttachment[] items;
    [HideInInspector]
	public GameObject[] itemInstances;
	public CharacterAttachment[] itemMenus;
	[HideInInspector]
	public GameObject[] itemMenuInstances;

    [Header("Collectables")]
	public bool hideJetPack;
	public CharacterAttachment magnetAttachment;

    [Header("Sound Database")]
    public Bus.DAO.SoundDataBase characterSoundDatabase;
    public Bus.DAO.SoundDataBase musicDatabase;

    [Header("Effects")]
    public List<FX> effects = new List<FX>();
}
