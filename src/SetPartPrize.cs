/*
 * A serializable prize pairing a customization set with a body part. The inventory product is
 * looked up lazily and cached. Claim state is stored in FilePlayerPrefs under a key built from the
 * bus station id, so SetBusStationId should run before isClaimed or Claimed is used.
 */
using System;
using UnityEngine;

[Serializable]
public class SetPartPrize
{
    public CharacterCustomizationSet characterCustomSet;
    public CustomizationPart customizationPart;
    private BR.Store.BusCharacterCustomizationPartProduct m_product = null;

    private string m_busStationId = string.Empty;

    public BR.Store.BusCharacterCustomizationPartProduct product 
    { 
        get 
        { 
            // Once found, the product is cached; a failed lookup logs an error and is retried on
            // the next access.
            if (m_product == null && ContainSetPartPrize()) 
            { 
                m_product = BR.Store.BusInventory.Instance.GetCharacterCustomizationSetProduct(characterCustomSet, customizationPart.ToString());
                if (m_product == null)
                {
                    Debug.LogErrorFormat("No hay producto cargado que sea del set {0} __ parte del cuerpo {1}", characterCustomSet, customizationPart);
                }
            }
            return m_product; 
        } 
    }

    public void SetBusStationId(string busStationId)
    {
        m_busStationId = busStationId;
    }

    public bool ContainSetPartPrize()
    {
        // None and Max are excluded as sets, so they carry no prize.
        return characterCustomSet != CharacterCustomizationSet.None && characterCustomSet != CharacterCustomizationSet.Max;
    }

    public bool isClaimed
    {
        get
        {
            return FilePlayerPrefs.GetInt(string.Format("setpartprize_{0}_claimed", m_busStationId), 0) == 1 ? true : false;
        }
    }

    public void Claimed()
    {
        if (ContainSetPartPrize())
        {
            product.Give();
            // Marked claimed only after the product is given; a prize with no set gives and stores
            // nothing.
            FilePlayerPrefs.SetInt(string.Format("setpartprize_{0}_claimed", m_busStationId), 1);
        }
    }
}
