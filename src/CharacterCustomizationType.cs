/*
 * Numbers each character look explicitly from 0 to 23 with no gaps, so a value stays fixed even if
 * entries are moved or inserted.
 */
using UnityEngine;

public enum CharacterCustomizationType
{
    /// <summary>
    /// The first six entries are the ones named as bases.
    /// </summary>
    BoyBase = 0, //0
    BoyBaseBlack = 1, //1
    GirlBase = 2, //2
    GirlBaseBlack = 3, //3
    AsianBoyBase = 4, //4
    AsianGirlBase = 5, //5
    Skater = 6, //6
    Chaleco = 7, //7
    SkaterGirl = 8, //8
    Noodles = 9, //9
    Musculosa = 10, //10
    Rasta = 11, //11
    Cuero = 12, //12
    Platinada = 13, //13
    Jopo = 14, //14
    CamisaRoja = 15, //15
    Robot = 16, //16
    RobotMujer = 17, //17
    Loro = 18, //18
    Geisha = 19, //19
    Corso = 20, //20
    Ninja = 21, //21
    Disco = 22, //22
    Bruja = 23 //23
}
