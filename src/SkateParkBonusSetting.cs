/*
 * Holds the skate park assets that the bonus reads in Initialize: a replacement animator
 * controller plus player and music sound databases, set in the inspector and exposed read-only.
 * The serializable classes below group prize chances, prizes, and the sprite and text objects that
 * show a prize.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkateParkBonusSetting : ABonusSetting
{
	[SerializeField]
	private RuntimeAnimatorController m_PlayerAnimator;

	[SerializeField]
	private Bus.DAO.SoundDataBase m_PlayerSoundDataBase;

	[SerializeField]
	private Bus.DAO.SoundDataBase m_MusicDataBase;

	public RuntimeAnimatorController playerAnimator
	{
		get { return m_PlayerAnimator; }
	}

	public Bus.DAO.SoundDataBase playerSoundDataBase
	{
		get { return m_PlayerSoundDataBase; }
	}

	public Bus.DAO.SoundDataBase musicDataBase
	{
		get { return m_MusicDataBase; }
	}
}

[System.Serializable]
public class PrizesChances
{
	public float m_percentage;
	public List<BoxPrizes> m_prizes;
}

[System.Serializable]
public class BoxPrizes
{
	public Sprite m_sprite;
	public PrizeType m_type;
	public int m_amount;
}

[System.Serializable]
public class GUIPrizeObjects
{
	public SpriteRenderer elemSprite;
	public TextMesh elemText;
}
