/*
 * Adds to an objective only while the player is using one set character type. Every quantity and
 * AddOne overload first compares the current character's type with the serialized m_characterType
 * and drops the update on a mismatch.
 */
using UnityEngine;

public class CharacterConditionObjectiveCounter : ObjectiveCounter
{
    [SerializeField] private CharacterType m_characterType;

    private GameRules m_gameRules;

    private void Awake()
    {
        // GameRules.current is cached once here, so CheckCharacter reads whatever character that
        // instance reports at the moment of each update.
        m_gameRules = GameRules.current;
    }

    protected bool CheckCharacter()
    {
        return (m_gameRules.character.characterType == m_characterType);
    }
	public override void AddQuantity(float value)
	{
		if (CheckCharacter())
		{
			base.AddQuantity(value);
		}
	}

	public override void AddQuantity(int value)
	{
		if (CheckCharacter())
		{
			base.AddQuantity(value);
		}
	}

	public override void SetQuantity(float value)
	{
		if (CheckCharacter())
		{
			base.SetQuantity(value);
		}
	}

	public override void SetQuantity(int value)
	{
		if (CheckCharacter())
		{
			base.SetQuantity(value);
		}
	}

	public override void AddOne()
	{
		if (CheckCharacter())
		{
			base.AddOne();
		}
	}

	public override void AddOne(Collectable c)
	{
		if (CheckCharacter())
		{
			base.AddOne(c);
		}
	}

	public override void AddOne(UnityEngine.Collision c)
	{
		if (CheckCharacter())
		{
			base.AddOne(c);
		}
	}
}
