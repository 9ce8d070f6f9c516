/*
 * Plays the intro sequence before a run, loads the game scene once the intro ends, then plays an
 * exit clip and swaps itself for the current mode's HUD. Update watches the Animation for the
 * frame it stops playing. The first stop starts the scene load; after loading, m_ingame is set, so
 * the next stop replaces the UI. Tapping the screen before loading speeds time up to skip the
 * intro.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI;
using AlbeTix;


namespace BR.UI
{
public class GUIIntroIngame : GUIBase
{
    [SerializeField]
    private Animation m_sequence;

    [SerializeField]
    private float m_delayAfterComicFinish = 3;

    bool m_playing;

    [SerializeField]
    private AudioClip m_intefaceOpenAudio;
    [SerializeField]
    private AudioClip m_intefaceFastOpenAudio;
    [SerializeField]
    private AudioClip m_intefaceCloseAudio;

    [SerializeField]
    private AudioClip m_intefaceBackpackloseAudio;

    bool m_ingame;

    [SerializeField]
    private float m_skipTimeScale = 4f;

    void OnDestroy()
    {
        SoundManager.Instance.PlayInGame(0.5f);
    }

    void OnEnable() {
        Time.timeScale = 1f;
        float delay = 0;
        // The first run stores the EndlessIntro key and uses the longer sequential clip's length
        // as the delay for stopping the main menu music; later runs play the fast intro instead.
        if (FilePlayerPrefs.HasKey("EndlessIntro"))
        {
            m_sequence.Play("FastIntro");
            delay = m_sequence.GetClip("FastIntro").length;
        }
        else
        {
            FilePlayerPrefs.SetInt("EndlessIntro" ,1);
            delay = m_sequence.GetClip("SequentialIntro").length;
        }

        SoundManager.Instance.StopMainMenu(delay);
    }
    
    void Update() {
        // Catches the frame the sequence goes from playing to stopped, so the handler runs once
        // per finished clip.
        if (!m_sequence.isPlaying && m_playing)
        {
            OnAnimationFinishedPlaying();
        }
        m_playing = m_sequence.isPlaying;
    }
    
    public override void OnCancel() {

    }

    void OnAnimationFinishedPlaying()
    {
        // cuando la animación se acaba inicia la carga del juego

        if (!m_ingame)
            StartCoroutine(LoadGame(GameManager.Instance.GetGameSceneName(Configuration.currentGameMode), m_delayAfterComicFinish));
        else
        {
            switch (Configuration.currentGameMode)
            {

                case GameMode.Endless:
                    GUIManager.instance.ReplaceUI(ConstGUI.ingameEndless);
                    break;
                case GameMode.Mission:
                    GUIManager.instance.ReplaceUI(ConstGUI.ingameMissions);
                    break;
            }
        }
    }

    IEnumerator LoadGame(string sceneName, float delay)
    {
        // WaitForSeconds counts scaled time, so a skip speed-up from OnScreenPointerDown also
        // shortens this wait.
        if ( delay > 0 )
            yield return new WaitForSeconds(delay);

        AsyncOperation load = SceneManager.LoadSceneAsync(sceneName);


        while (!load.isDone)
            yield return null;

        m_ingame = true;
        // Time scale goes back to 1 so a skip speed-up does not carry into the game.
        Time.timeScale = 1;
        m_sequence.Play("Exit");
    }

    public void OnScreenPointerDown()
    {
        if ( !m_ingame )
            Time.timeScale = m_skipTimeScale;
    }

    public void PlaySoundOpenInterface()
    {
        SoundManager.Instance.PlayOneShot(m_intefaceOpenAudio);
    }

    public void PlaySoundFastOpenInterface()
    {
        SoundManager.Instance.PlayOneShot(m_intefaceFastOpenAudio);
    }

    public void PlaySoundCloseInterface()
    {
        SoundManager.Instance.PlayOneShot(m_intefaceCloseAudio);
    }

    public void PlaySoundBackpack()
    {
        SoundManager.Instance.PlayOneShot(m_intefaceBackpackloseAudio);
    }
}
}
