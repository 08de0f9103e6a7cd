// Stand-in for the Windows microphone mute library (namespace WindowsMicrophoneMuteLibrary): it sets
// the mute flag of the simulated capture device of the CoreAudioApi stand-in.
using CoreAudioApi;

namespace WindowsMicrophoneMuteLibrary
{
  public class WindowsMicMute
  {
    public void MuteMic() { SimulatedCaptureDevice.Muted = true; }
    public void UnMuteMic() { SimulatedCaptureDevice.Muted = false; }
  }
}
