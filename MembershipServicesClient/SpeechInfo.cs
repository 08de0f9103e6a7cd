/*
 * Reports on the default communications capture device through the Core Audio wrappers.
 * CheckMicrophoneStatus turns that state into one user-facing warning, and GetMicInfo turns it
 * into a MicInfo record. Both first count the active capture endpoints, then read mute and master
 * volume from the default endpoint. MuteMic and UnmuteMic share one WindowsMicMute instance kept
 * in a static field. GetLanguagePackInstallInstructions only builds fixed text and touches no
 * device.
 */
using System.Collections.Generic;
using CoreAudioApi;
using IxriRel;
using WindowsMicrophoneMuteLibrary;

namespace MembershipServicesClient
{
  public class SpeechInfo
  {
    /// <summary>
    /// Created by the first MuteMic or UnmuteMic call and reused by every call after it.
    /// </summary>
    static WindowsMicMute _micMute = null;

    /// <summary>
    /// Returns the first problem found, checked in this order: no active capture device, muted,
    /// volume below 15, volume below 41. The result is empty when no problem is found, when the
    /// default device is null, or when any call throws, because the catch discards the exception.
    /// </summary>
    public static string CheckMicrophoneStatus()
    {
      string micStatusError = string.Empty;

      string ret = System.Environment.NewLine;

      try
      {
        MMDeviceEnumerator DevEnum = new MMDeviceEnumerator();
       
        MMDeviceCollection eventCollection = DevEnum.EnumerateAudioEndPoints(EDataFlow.eCapture, EDeviceState.DEVICE_STATE_ACTIVE);
        int count = eventCollection.Count;
        if (count == 0)
        {
          return "Unable to find an active microphone connected to this computer. " + ret + "Please check Windows -> Settings -> System -> Sound.";
        }

        MMDevice defaultDevice = DevEnum.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eCommunications);

        if (defaultDevice != null)
        {
          var muted = defaultDevice.AudioEndpointVolume.Mute;
          if(muted)
          {
            return "The system microphone is muted; please un-mute it. Check " + ret +"Windows-Settings -> System -> Sound if you are unsure " + ret + "how to un-mute the microphone.";
            
          }
          // The scalar runs from 0.0 to 1.0, so level is a percentage. A scalar of 0.10 gives 10
          // and the very-low message, 0.30 gives 30 and the low message, and 0.41 gives 41 and
          // falls through to the empty result.
          var level = defaultDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100;
          if (level < 15)
          {
            return "Your microphone volume is set very low and will probably " + ret + "not work with this program. Check Windows-Settings -> System -> Sound " + ret +  "if you are unsure how to set the microphone volume.";
          }

          else if (level < 41)
          {
            return "Your microphone volume setting is low and " + ret + "may not work well with this program." + ret + "Go to Windows-Settings -> System -> Sound to set the microphone volume.";
          }
        }
      }
      catch(System.Exception)
      {
      }

      return micStatusError;
    }

    /// <summary>
    /// Fills every field instead of stopping at the first problem, and keeps the unpacked exception
    /// message in Error instead of discarding it. IsMuted is assigned only when the device is
    /// muted; otherwise it keeps MicInfo's initial value.
    /// </summary>
    public static MicInfo GetMicInfo()
    {
      MicInfo micInfo = new MicInfo();
      try
      {
        MMDeviceEnumerator DevEnum = new MMDeviceEnumerator();
        MMDeviceCollection eventCollection = DevEnum.EnumerateAudioEndPoints(EDataFlow.eCapture, EDeviceState.DEVICE_STATE_ACTIVE);
        int count = eventCollection.Count;
        micInfo.MicExists = count > 0;
        MMDevice defaultDevice = DevEnum.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eCommunications);
        if (defaultDevice != null)
        {
          var muted = defaultDevice.AudioEndpointVolume.Mute;
          if (muted)
          {
            micInfo.IsMuted = true;
          }
          var level = defaultDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100;
          // Convert.ToInt32 rounds to the nearest integer instead of truncating, so a scalar of
          // 0.996 becomes 100.
          micInfo.Volume = System.Convert.ToInt32(level);
        }
      }
      catch(System.Exception e)
      {
        var un = new ExceptionUnpacker(e);
        micInfo.Error = un.Message;
        
      }
      return micInfo;
     
    }

    static void InstantiateMicMuter()
    {
      if(_micMute == null)
      {
        _micMute = new WindowsMicMute();
      }
    }

    public static void MuteMic()
    {
      InstantiateMicMuter();
      _micMute.MuteMic();
    }

    public static void UnmuteMic()
    {
      InstantiateMicMuter();
      _micMute.UnMuteMic();
    }

    /// <summary>
    /// Returns two strings, a heading and then the instructions. With smart formatting, each step
    /// starts at an &amp; marker inside one paragraph; without it, each step sits on its own line
    /// and marked terms are quoted.
    /// </summary>
    public static List<string> GetLanguagePackInstallInstructions(bool usingSmartParagraphFormatting = true)
    {
      string ret = System.Environment.NewLine;
      List<string> message = new List<string>();

      message.Add("You Need to Install a Spanish Language Pack");
      // NB: hash marks indicate heading, * indicates bullet, underscore indicates bold, | indicates {Button}, & indicates a footnote section
      
      string msg;
      if (usingSmartParagraphFormatting)
      {
        msg = "You don't have the necessary Spanish Language Pack installed on this computer and you will not be able to run. Go to the #Time and Language# setting in #Windows Settings# and follow these steps: &1. Go to #Region and Language# &2. Click the |+| sign for #Add a Language# &3. Choose #Español (España)# from the list and click |Next| &4. Uncheck the option #Set as my Windows display language# &5. Check the box for #Speech# and click |Install| &6. After the installation completes, you will need to |Restart your computer| for the changes to take effect.";
      }
      else
      {
        msg = "You don't have the necessary Spanish Language Pack installed on this computer and you will not be able to run. Go to the 'Time and Language' setting in 'Windows Settings' and follow these steps:" + ret + "1. Go to 'Region and Language' " + ret + "2. Click the + sign for 'Add a Language' " + ret + "3. Choose 'Español (España)' from the list and click 'Next' " + ret + "4. Uncheck the option 'Set as my Windows display language'" + ret + "5. Check the box for 'Speech' and click 'Install'" + ret + "6. After the installation completes, you will need to restart your computer for the changes to take effect.";
      }
      
      message.Add(msg);

      return message;
    }
  }
}
