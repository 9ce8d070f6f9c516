/*
 * Plays a one-shot sound looked up by id in the character's sound database. It is skipped while
 * the board layer is fully weighted, unless playOnBoard is set.
 */
using UnityEngine;
using Bus.DAO;

public class EffectSound : Effect {

    public int soundId;
    public bool playOnBoard;

    private SoundDataBase m_soundDatabase;
    private BusRushCharacter m_character;

    public override void Execute(BusRushCharacter character)
    {
        // Only a weight of exactly 1 counts, and returning here also skips the rest of the chain.
        if(character.armature.animator.GetLayerWeight(character.armature.animator.GetLayerIndex("boardBase")) == 1 && !playOnBoard){
            return;
        }

        m_soundDatabase = character.armature.GetComponent<BR2.Sound.SoundCharacter>().soundDatabase;
        AudioClip audioClip = m_soundDatabase.GetAudioClipById((uint)soundId);
        BR.SoundManager.Instance.PlayOneShotSfx(audioClip);

        base.Execute(character);
    }

    public override void Stop()
    {
        
    }

    public override void Destroy()
    {
        base.Destroy();
    }
}
