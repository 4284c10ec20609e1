// Stands in for DotNetSpeech, the COM interop assembly of the Microsoft Speech API (SAPI 5), which is not to be
// had here. FrmMain creates a voice but never speaks, so only the types it names are here.
namespace DotNetSpeech
{
    public interface SpVoice
    {
    }

    public class SpVoiceClass : SpVoice
    {
    }

    public enum SpeechVoiceSpeakFlags
    {
        SVSFlagsAsync = 1
    }
}
