/*
 * Contract for level buttons; the two animations return Coroutine so callers can yield until they
 * finish.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IButtonSelectLevel
{
    void Init();
    void OnClick();
    void OnForceClick();
    void Unlock();
    int GetSiblingIndex();
    Coroutine AnimateComplete();
    Coroutine AnimateUnlock();
}
