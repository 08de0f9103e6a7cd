// Stand-in for the Windows Core Audio API wrapper (namespace CoreAudioApi), which is not to be had
// off Windows. It simulates one capture device, present or not, with a mute flag and a level.
using System;

namespace CoreAudioApi
{
  public enum EDataFlow { eRender, eCapture, eAll }
  public enum EDeviceState { DEVICE_STATE_ACTIVE = 1 }
  public enum ERole { eConsole, eMultimedia, eCommunications }

  /// <summary>The one simulated capture device that every call sees.</summary>
  public static class SimulatedCaptureDevice
  {
    public static bool Present { get; set; } = true;
    public static bool Muted { get; set; }
    /// <summary>Volume scalar, 0.0 to 1.0.</summary>
    public static float Level { get; set; } = 1f;
  }

  public class MMDeviceEnumerator
  {
    public MMDeviceCollection EnumerateAudioEndPoints(EDataFlow dataFlow, EDeviceState stateMask)
    {
      bool wanted = dataFlow != EDataFlow.eRender && SimulatedCaptureDevice.Present;
      return new MMDeviceCollection(wanted ? 1 : 0);
    }

    /// <summary>Like Windows, fails when there is no endpoint of that kind.</summary>
    public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
    {
      if (dataFlow == EDataFlow.eRender || !SimulatedCaptureDevice.Present)
        throw new InvalidOperationException("Element not found: no audio endpoint.");
      return new MMDevice();
    }
  }

  public class MMDeviceCollection
  {
    internal MMDeviceCollection(int count) { Count = count; }
    public int Count { get; }
  }

  public class MMDevice
  {
    public AudioEndpointVolume AudioEndpointVolume { get; } = new AudioEndpointVolume();
  }

  public class AudioEndpointVolume
  {
    public bool Mute
    {
      get { return SimulatedCaptureDevice.Muted; }
      set { SimulatedCaptureDevice.Muted = value; }
    }

    public float MasterVolumeLevelScalar
    {
      get { return SimulatedCaptureDevice.Level; }
      set { SimulatedCaptureDevice.Level = value; }
    }
  }
}
