/*
 * Scene controller that cycles through a set of character objects and, for the active one,
 * previews head, chest, legs and boots products from BusInventory. The Change methods step a
 * per-part index with wraparound, show that product through CharacterCustomization.ChangePart and
 * remember the id. The Set methods then save the remembered id through SetPart. The customization
 * and product lists used are those of the active character, refreshed by ChangeCharacter.
 */
using System;
using System.Collections.Generic;
using BR;
using BR.Store;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomizationTest : MonoBehaviour
{
    private CharacterArmature m_characterArmature;
    private CharacterCustomization m_characterCustomization;

    [SerializeField]
    private GameObject[] m_characters;

    private int m_headIndex = 0;
    private int m_chestIndex = 0;
    private int m_legsIndex = 0;
    private int m_bootsIndex = 0;

    private CharacterType m_characterType;

    private string m_headActual;
    private string m_chestActual;
    private string m_legsActual;
    private string m_bootsActual;

    /// <summary>
    /// Product lists for the active character type, filled in ChangeCharacter.
    /// </summary>
    private List<BusCharacterCustomizationPartProduct> m_headList;
    private List<BusCharacterCustomizationPartProduct> m_chestList;
    private List<BusCharacterCustomizationPartProduct> m_legsList;
    private List<BusCharacterCustomizationPartProduct> m_bootsList;

    private int m_characterIndex = 0;

    public void ChangeCharacter()
    {
        // Guards the first call, when the index is -1 and there is no character to hide.
        if (m_characterIndex >= 0 && m_characterIndex < m_characters.Length)
        {
            m_characters[m_characterIndex].SetActive(false);
        }

        // Wraps to zero after the last; with three characters the order is 0, 1, 2, 0.
        m_characterIndex++;
        if (m_characterIndex >= m_characters.Length)
            m_characterIndex = 0;

        m_characters[m_characterIndex].SetActive(true);

        m_characterType = m_characters[m_characterIndex].GetComponentInChildren<BusRushCharacter>().characterType;

        m_characterCustomization = m_characters[m_characterIndex].GetComponentInChildren<CharacterCustomization>();
        m_characterArmature = m_characters[m_characterIndex].GetComponentInChildren<CharacterArmature>();

        m_headList = BusInventory.Instance.GetCharacterCustomizationHeadProduct(m_characterType);
        m_chestList = BusInventory.Instance.GetCharacterCustomizationChestProduct(m_characterType);
        m_legsList = BusInventory.Instance.GetCharacterCustomizationLegsProduct(m_characterType);
        m_bootsList = BusInventory.Instance.GetCharacterCustomizationBootsProduct(m_characterType);
    }

    /// <summary>
    /// Starting at -1 makes the first ChangeCharacter show index 0.
    /// </summary>
    private void Start()
    {
        m_characterIndex = -1;
        ChangeCharacter();
    }

    /// <summary>
    /// Only previews; nothing is saved until a Set method runs.
    /// </summary>
    private void ChangeBodyPart(List<BusCharacterCustomizationPartProduct> parts, int index)
    {
        string id = parts[index].id;
        m_characterCustomization.ChangePart(id);
        SetActualPart(id);
    }

    private void SetActualPart(string attachmentID)
    {
        // The id's first letter says which remembered part to update; other letters are ignored.
        switch (attachmentID.Substring(0, 1))
        {
            case "H":
                m_headActual = attachmentID;
                break;
            case "C":
                m_chestActual = attachmentID;
                break;
            case "L":
                m_legsActual = attachmentID;
                break;
            case "B":
                m_bootsActual = attachmentID;
                break;
        }
    }

    public void ChangeHeadLeft()
    {
        // Stepping left below zero wraps to the last product; with three products, 0 goes to 2.
        m_headIndex--;
        if (m_headIndex < 0)
            m_headIndex = m_headList.Count - 1;

        ChangeBodyPart(m_headList, m_headIndex);
    }

    public void ChangeHeadRight()
    {
        // Stepping right past the end wraps to zero; the first right press from the start shows
        // index 1.
        m_headIndex++;
        if (m_headIndex >= m_headList.Count)
            m_headIndex = 0;

        ChangeBodyPart(m_headList, m_headIndex);
    }

    public void ChangeChestLeft()
    {
        m_chestIndex--;
        if (m_chestIndex < 0)
            m_chestIndex = m_chestList.Count - 1;

        ChangeBodyPart(m_chestList, m_chestIndex);
    }

    public void ChangeChestRight()
    {
        m_chestIndex++;
        if (m_chestIndex >= m_chestList.Count)
            m_chestIndex = 0;

        ChangeBodyPart(m_chestList, m_chestIndex);
    }

    public void ChangeLegsLeft()
    {
        m_legsIndex--;
        if (m_legsIndex < 0)
            m_legsIndex = m_legsList.Count - 1;

        ChangeBodyPart(m_legsList, m_legsIndex);
    }

    public void ChangeLegsRight()
    {
        m_legsIndex++;
        if (m_legsIndex >= m_legsList.Count)
            m_legsIndex = 0;

        ChangeBodyPart(m_legsList, m_legsIndex);
    }

    public void ChangeBootsLeft()
    {
        m_bootsIndex--;
        if (m_bootsIndex < 0)
            m_bootsIndex = m_bootsList.Count - 1;

        ChangeBodyPart(m_bootsList, m_bootsIndex);
    }

    public void ChangeBootsRight()
    {
        m_bootsIndex++;
        if (m_bootsIndex >= m_bootsList.Count)
            m_bootsIndex = 0;

        ChangeBodyPart(m_bootsList, m_bootsIndex);
    }

    /// <summary>
    /// Saves the last previewed head id, which SetPart stores only if its prefab loads.
    /// </summary>
    public void SetHead()
    {
        m_characterCustomization.SetPart(m_headActual);
    }

    public void SetChest()
    {
        m_characterCustomization.SetPart(m_chestActual);
    }

    public void SetLegs()
    {
        m_characterCustomization.SetPart(m_legsActual);
    }

    public void SetBoots()
    {
        m_characterCustomization.SetPart(m_bootsActual);
    }

    public void GoBackToGame()
    {
        // Loads the scene named Home, replacing this one.
        SceneManager.LoadScene("Home");
    }
}
