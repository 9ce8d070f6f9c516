/*
 * Plays the game's music and sound effects from one persistent object. The first instance becomes
 * the shared Instance, copies its default clip databases and survives scene loads, while later
 * ones destroy themselves. Start restores the saved on/off flags for music and effects, applies
 * them to the audio mixer and listens for pause, resume and abort events. Music runs on one source
 * whose volume is faded by two coroutines that cancel each other, so a new fade replaces an
 * opposite one. Effects and UI sounds are one-shots looked up by id, and the Replace methods merge
 * new clip paths into the runtime database copies.
 */
using UnityEngine;
using BR;
using UnityEngine.Audio;
using Bus.DAO;

namespace BR{
    public class SoundManager : MonoBehaviour {
        /// <summary>
        /// Set by the first Awake and kept for the app's lifetime; until that Awake has run,
        /// Instance returns null.
        /// </summary>
        private static SoundManager m_instance;

        [SerializeField]
        private AudioMixer m_audioMixer;
        private bool m_sfxEnabled;
        private bool m_musicEnabled;
        private AudioClip m_LastAudioMusic;
        /// <summary>
        /// Holds the running wait-for-unpause coroutine, so a second resume event stops the first
        /// one before starting another.
        /// </summary>
        private Coroutine m_resumeSoundCoroutine;

        public static SoundManager Instance {
            get { return m_instance; }
        }

        /// <summary>
        /// Returns the existing singleton when one is set. Only the first call stores the given
        /// instance, copies the databases and marks its object to persist, so Awake can compare the
        /// result with itself to find duplicates.
        /// </summary>
        private static SoundManager GenerateSingletonInstance(SoundManager instance) {
            if (m_instance == null) {
                // First instance, assign to singleton variable
                m_instance = instance;
                // Must run before any Play or Replace call, since those read the database copies
                // made here.
                m_instance.InitializeSoundData();

                // We only want to do this at app start
                DontDestroyOnLoad(instance.gameObject);
            }
             
            return m_instance;
        }

        #region MUSIC

        [HeaderAttribute("Music")]
        [SerializeField]
        private AudioSource m_audioSourceMusic;
        [SerializeField]
        private SoundDataBase m_defaultMusicDatabase;
        private SoundDataBase m_musicDatabase;
        /// <summary>
        /// Index into the in-game track list; PlayInGame advances it through 0, 1, 2 and then back
        /// to 0.
        /// </summary>
        private int m_nextMusicIngame;
        /// <summary>
        /// Each fade direction stops only the opposite handle, so a new fade-in stops a running
        /// fade-out but not an earlier fade-in.
        /// </summary>
        private Coroutine m_volumenDownCoroutine;
        private Coroutine m_volumenUpCoroutine;

        /// <summary>
        /// Setting it fades the music in or out over two seconds and saves the choice as 1 or 0
        /// under "musicEnabled", which Start reads back.
        /// </summary>
        public bool musicEnabled {
            get { return m_musicEnabled; }
            set {
                m_musicEnabled = value;
                if (value) {
                    DesmutarMusic();
                }
                else {
                    MuteMusic();
                }
                FilePlayerPrefs.SetInt("musicEnabled", m_musicEnabled ? 1 : 0);
            }
        }

        /// <summary>
        /// Silences the effects mixer group at -80 dB on pause, whatever the sfx setting; music
        /// keeps playing.
        /// </summary>
        protected virtual void OnGamePaused(){
            m_audioMixer.SetFloat("sfxVol", -80.0f);
        }

        /// <summary>
        /// Also handles the abort event. Effects are restored only when they are enabled, so a user
        /// who turned them off keeps them silent after a pause.
        /// </summary>
        protected virtual void OnGameResumed(){
            if (m_sfxEnabled){
                if (m_resumeSoundCoroutine != null){
                    StopCoroutine(m_resumeSoundCoroutine);
                }
                m_resumeSoundCoroutine = StartCoroutine(ResumeActiveFx());
            }
        }

        /// <summary>
        /// Waits frame by frame until the time scale reaches 0.1 before restoring effects to 0 dB,
        /// so a resume event sent while the game is still frozen does not bring sound back early.
        /// </summary>
        private System.Collections.IEnumerator ResumeActiveFx(){
            while (Time.timeScale < 0.1f){
                yield return null;
            }
            m_audioMixer.SetFloat("sfxVol", 0.0f);

        }

        protected void InitializeSoundData(){
            // Instantiate copies the default assets, so later Replace calls change these runtime
            // copies and leave the serialized defaults untouched.
            m_musicDatabase = Instantiate(m_defaultMusicDatabase);
            m_SoundDatabase = Instantiate(m_defaultSoundDatabase);
        }

        public SoundDataBase musicDataBase {
            get { return m_musicDatabase; }
        }

        /// <summary>
        /// Fades the music to silence over two seconds and only then sets mute, so the track fades
        /// away instead of cutting off.
        /// </summary>
        public void MuteMusic(){
            VolumenDownAudio(m_audioSourceMusic, 2f, () => {
                m_audioSourceMusic.mute = true;
            });
        }

        /// <summary>
        /// Unmutes before Play so the fade-in can be heard; Play restarts the current clip from its
        /// beginning.
        /// </summary>
        public void DesmutarMusic(){
            m_audioSourceMusic.mute = false;
            m_audioSourceMusic.Play();
            VolumenUpAudio(m_audioSourceMusic, 2f);
        }

        /// <summary>
        /// Does nothing when this clip is already assigned, so repeated calls do not restart the
        /// track. When music is off or muted, the clip is stored but not played.
        /// </summary>
        public void PlayMusicClip(AudioClip newClip, float timeTransition = 2f){
            if (m_audioSourceMusic.clip != newClip){
                m_audioSourceMusic.clip = newClip;
                if (m_musicEnabled && !m_audioSourceMusic.mute){
                    m_audioSourceMusic.Play();
                    VolumenUpAudio(m_audioSourceMusic, timeTransition);
                }
            }
        }

        public void PlayMainMenu(){
            PlayMainMenu(2.0f, AudioID.Music.Menu.MenuGeneric);
        }

        public void PlayMenuAlternative(){
            PlayMainMenu(2.0f, AudioID.Music.Menu.MenuCharacterSpecific);
        }

        /// <summary>
        /// With no clip yet, a different clip or a stopped source, it assigns the menu clip and, if
        /// music is on, plays it and fades it in. If the same clip is already playing, it is left
        /// alone so moving between menus does not restart the music.
        /// </summary>
        public void PlayMainMenu(float timeTransition, ID clipId){
            AudioClip clip = m_musicDatabase.GetAudioClipById((uint)clipId);
            if (m_audioSourceMusic.clip == null){
                m_audioSourceMusic.clip = clip;
                if (m_musicEnabled && !m_audioSourceMusic.mute){
                    m_audioSourceMusic.Play();
                    VolumenUpAudio(m_audioSourceMusic, timeTransition);
                }
            }
            else if (m_audioSourceMusic.clip != clip || !m_audioSourceMusic.isPlaying){
                m_audioSourceMusic.clip = clip;
                if (m_musicEnabled && !m_audioSourceMusic.mute){
                    m_audioSourceMusic.Play();
                    VolumenUpAudio(m_audioSourceMusic, timeTransition);
                }
            }
            
        }

        public void StopMainMenu(){
            StopMainMenu(2.0f);
        }

        public void StopMainMenu(float timeTransition){
            VolumenDownAudio(m_audioSourceMusic, timeTransition, () => {
                m_audioSourceMusic.Stop();
            });
        }

        public void PlayInGame(){
            PlayInGame(1.0f);
        }
       
        

        public void PlayInGame(float timeTransition){

            // Picks the track for the current index. For example, with the index at 2 it plays the
            // third id and the wrap below sets the index to 0, so the id list must hold at least
            // three entries.
            AudioClip clip = m_musicDatabase.GetAudioClipById((uint)AudioID.Music.InGameMusicIds[m_nextMusicIngame]);
            
            // Remembered so that ContinueIngame can restart this same track later.
            m_LastAudioMusic = m_audioSourceMusic.clip = clip;
            m_nextMusicIngame = m_nextMusicIngame + 1 < 3 ? m_nextMusicIngame + 1 : 0;
            if (m_musicEnabled && !m_audioSourceMusic.mute){
                m_audioSourceMusic.Play();
                VolumenUpAudio(m_audioSourceMusic, timeTransition);
            }
        }

        public void ContinueIngame(float timeTransition){

            if (m_musicEnabled && !m_audioSourceMusic.mute) {

                // Only when no in-game track has played yet does it pick a new track; otherwise the last
                // in-game track starts again from the beginning.
                if (m_LastAudioMusic == null) {
                    PlayInGame(timeTransition);
                } else {
                    m_audioSourceMusic.clip = m_LastAudioMusic;
                    m_audioSourceMusic.Play();
                    VolumenUpAudio(m_audioSourceMusic, timeTransition);
                }
            }
        }

        public void StopInGame(){
            StopInGame(2.0f);
        }

        public void StopInGame(float timeTransition){
            VolumenDownAudio(m_audioSourceMusic, timeTransition, () => {
                m_audioSourceMusic.Stop();
            });
        }

        /// <summary>
        /// Stops a running fade-out before starting the fade-in, so the two never fight over the
        /// volume.
        /// </summary>
        private void VolumenUpAudio(AudioSource audioSource, float timeTransition, Callback callback = null){
            if (m_volumenDownCoroutine != null)
                StopCoroutine(m_volumenDownCoroutine);
            m_volumenUpCoroutine = StartCoroutine(VolumenUpCoroutine(audioSource, timeTransition, callback));
        }

       

        private void VolumenDownAudio(AudioSource audioSource, float timeTransition, Callback callback = null){
            if (m_volumenUpCoroutine != null)
                StopCoroutine(m_volumenUpCoroutine);
            m_volumenDownCoroutine = StartCoroutine(VolumenDownCoroutine(audioSource, timeTransition, callback));
        }

        /// <summary>
        /// Works on the music source field. Starting elapsed at volume × duration makes the fade
        /// begin at the current level: at volume 0.5 over 2 s, elapsed starts at 1 s and full
        /// volume is reached about 1 s later.
        /// </summary>
        private System.Collections.IEnumerator VolumenUpCoroutine(AudioSource audioSource, float timeTransition, Callback callback = null){

            float elapsed = 0f;
            float percentage = 0f;

            // A NaN volume would make every later step NaN, so it is reset first.
            if (float.IsNaN(m_audioSourceMusic.volume)) {
                m_audioSourceMusic.volume = 0f;
            }

            if (m_audioSourceMusic.volume != 0) {
            	elapsed = m_audioSourceMusic.volume * timeTransition;
            }
            
            // Without a clip, no fade runs and the callback fires at once.
            if (m_audioSourceMusic.clip != null){
                while (percentage != 1.0f){
                    // Unscaled time keeps the fade moving while the game is paused. Above a time
                    // scale of 1 the step is multiplied by it, so at scale 2 a 2-second fade ends
                    // in 1 real second.
                    elapsed += Time.unscaledDeltaTime * ((Time.timeScale > 1)? Time.timeScale : 1);
                    percentage = elapsed / timeTransition;
                    if (percentage > 1.0f){
                        percentage = 1.0f;
                    }
                    m_audioSourceMusic.volume = percentage;
                    yield return new WaitForEndOfFrame();
                }
            }
                

            // Runs only after the volume reaches its end value, so MuteMusic and the Stop methods
            // mute or stop once the fade has finished.
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Works on the music source field and ends with the volume at 0.
        /// </summary>
        private System.Collections.IEnumerator VolumenDownCoroutine(AudioSource audioSource, float timeTransition, Callback callback = null){

            float elapsed = 0f;
            float percentage = 0f;

            if (float.IsNaN(m_audioSourceMusic.volume)) {
                m_audioSourceMusic.volume = 1f;
            }

            // A source below full volume gets a shorter fade: at volume 0.5, a 2-second fade-out
            // becomes 1 second.
            if (m_audioSourceMusic.volume != 1f) {
            	timeTransition = m_audioSourceMusic.volume * timeTransition;
            }
            
            if (m_audioSourceMusic.clip != null){
                while (percentage != 1.0f){
                    elapsed += Time.unscaledDeltaTime * ((Time.timeScale > 1)? Time.timeScale : 1);
                    percentage = elapsed / timeTransition;
                    if (percentage > 1.0f){
                        percentage = 1.0f;
                    }
                    m_audioSourceMusic.volume = 1 - percentage;
                    yield return new WaitForEndOfFrame();
                }
            }
                

            if (callback != null)
                callback();
        }

        private void ChangeStateMusic(bool active) {
            if (active) {
                m_audioMixer.SetFloat("musicVol", 0.0f);
            } else {
                m_audioMixer.SetFloat("musicVol", -80.0f);
            }
        }

        #endregion

        #region SFX

        [HeaderAttribute("Sound")]
        [SerializeField]
        private AudioSource m_audioSourceSfx;
        [SerializeField]
        private AudioSource m_audioSourceUI;
        [SerializeField]
        private SoundDataBase m_defaultSoundDatabase;
        [SerializeField]
        private SoundDataBase m_SoundDatabase;
        public SoundDataBase soundDatabase {
            get { return m_SoundDatabase; }
        }
        /// <summary>
        /// Setting it switches both the effects and UI mixer groups between 0 dB and -80 dB, then
        /// saves the choice under "sfxEnabled".
        /// </summary>
        public bool sfxEnabled {
            get { return m_sfxEnabled; }
            set {
                ChangeStateSFX(value);
                ChangeStateUI(value);
                m_sfxEnabled = value;
                FilePlayerPrefs.SetInt("sfxEnabled", m_sfxEnabled ? 1 : 0);
            }
        }
        /// <summary>
        /// UI sounds play through the UI source and take their clips by id from the effects
        /// database copy.
        /// </summary>
        public void PlayButtonGeneric(){
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.ButtonGeneric));
        }

        public void PlayBuyNoCoins(){
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.BuyNoCoins));
        }


        public void PlayBuyUpgrade(){
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.BuyUpgrade)); ;
        }

        public void PlayChangeSkin(){
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.ChangeSkin));
        }

        public void PlayDragInScroll(){
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.Scroll));
        }

        private void ChangeStateSFX(bool active) {
            if (active) {
                m_audioMixer.SetFloat("sfxVol", 0.0f);
            } else {
                m_audioMixer.SetFloat("sfxVol", -80.0f);
            }
        }
        private void ChangeStateUI(bool active) {
            if (active) {
                m_audioMixer.SetFloat("UIVol", 0.0f);
            }
            else {
                m_audioMixer.SetFloat("UIVol", -80.0f);
            }
        }

        public void PlayBuyComplete()
        {
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.BuyComplete));
        }


        public void PlayShowStar()
        {
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.ShowStar));
        }

        /// <summary>
        /// Plays on the effects source, unlike PlayOneShot, which uses the UI source.
        /// </summary>
        public void PlayOneShotSfx(AudioClip audio){
            m_audioSourceSfx.PlayOneShot(audio);
        }

        public void PlayOneShot(AudioClip audio){
            m_audioSourceUI.PlayOneShot(audio);
        }

        public void PlayDoubleReward() {
            m_audioSourceUI.PlayOneShot(m_SoundDatabase.GetAudioClipById((uint)AudioID.Sound.UI.DoubleReward));
        }

        #endregion

        /// <summary>
        /// Merges entries into the effects database copy. Each incoming id either updates the path
        /// of the matching entry or is added as a new entry, and entries missing from the input
        /// stay as they are. A null argument changes nothing.
        /// </summary>
        public void ReplaceSoundDataBase(SoundDataBase soundDataBase){

            if (soundDataBase == null)
                return;

            for (int i = 0; i < soundDataBase.data.Count; i++) {
                ReplaceAudioClip(m_SoundDatabase, soundDataBase.data[i]);
            }
        }

        public void ReplaceMusicDataBase(SoundDataBase soundDataBase){

            if (soundDataBase == null)
                return;
            
            for (int i = 0; i < soundDataBase.data.Count; i++) {
                ReplaceAudioClip(m_musicDatabase, soundDataBase.data[i]);
            }
        }

        /// <summary>
        /// Rebuilds the copy from the defaults before merging, which drops earlier music overrides.
        /// With a null argument, the music database is left at its defaults.
        /// </summary>
        public void ReplaceDefaultMusicDataBase(SoundDataBase soundDataBase){
            Destroy(m_musicDatabase);
            m_musicDatabase = Instantiate(m_defaultMusicDatabase);
            ReplaceMusicDataBase(soundDataBase);
        }

        /// <summary>
        /// Find returns the first entry with a matching id, so with duplicate ids only the first
        /// one is updated.
        /// </summary>
        public void ReplaceAudioClip(SoundDataBase soundDataBase, SoundData soundData){
            var newSoundData = soundDataBase.data.Find(x => { return x.id == soundData.id; });
            if (newSoundData == null){
                newSoundData = new SoundData();
                newSoundData.id = soundData.id;
                soundDataBase.data.Add(newSoundData);
            }
            newSoundData.ChangePath(soundData.GetPath());
        }
        
        
        void Awake() {
            // A second manager, such as one in a reloaded scene, destroys its whole object and the
            // first manager stays.
            if (GenerateSingletonInstance(this) != this) {
                Destroy(gameObject);
            }           
        }

        private void Start(){
            // Missing keys default to 1, so music and effects start enabled on a first run.
            m_sfxEnabled = FilePlayerPrefs.GetInt("sfxEnabled", 1) == 1?true:false;
            m_musicEnabled = FilePlayerPrefs.GetInt("musicEnabled", 1) == 1 ? true : false;
            // The saved music state is applied directly as the mute flag, without a fade.
            m_audioSourceMusic.mute = !m_musicEnabled;

            ChangeStateSFX(m_sfxEnabled);
            ChangeStateUI(m_sfxEnabled);

            Messenger.AddListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePaused);
            Messenger.AddListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResumed);            
            // Abort is handled like resume, so effects come back when a paused game is abandoned.
            Messenger.AddListener((uint)BusEvent.GameStateEvents.GameAborted, OnGameResumed);
            
        }

        private void OnDestroy(){
            Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePaused);
            Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResumed);
            Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameAborted, OnGameResumed);
        }
    }
}
