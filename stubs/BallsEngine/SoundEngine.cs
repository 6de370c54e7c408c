// Stand-in for the missing engine's audio (BallsEngine.Audio.SoundEngine): MonoGame's XACT player
// reading the banks in Content/Audio. The sound device itself is not rebuilt.
using Microsoft.Xna.Framework.Audio;

namespace BallsEngine.Audio
{
    public static class SoundEngine
    {
        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;

        public static void Initialize(string settingsFile, string waveBankFile, string soundBankFile)
        {
            audioEngine = new AudioEngine(settingsFile);
            waveBank = new WaveBank(audioEngine, waveBankFile);
            soundBank = new SoundBank(audioEngine, soundBankFile);
        }

        public static void Update()
        {
            audioEngine.Update();
        }

        /// <summary>
        /// Plays the named cue and hands it back, so the caller can stop it or see whether it plays.
        /// </summary>
        public static Cue PlayCue(string name)
        {
            Cue cue = soundBank.GetCue(name);
            cue.Play();
            return cue;
        }

        public static void StopCue(Cue cue)
        {
            if (cue != null)
                cue.Stop(AudioStopOptions.Immediate);
        }
    }
}
