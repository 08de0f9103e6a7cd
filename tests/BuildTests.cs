/*
 * Checks two build-level behaviours. A protobuf-contract object must survive a save to a temporary
 * file and a reopen through DataHelpers. SpeechInfo's microphone check must give a different
 * message for each simulated capture-device state. The microphone test changes static settings on
 * SimulatedCaptureDevice, so it restores them in a finally block for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConversationBase;
using CoreAudioApi;
using MembershipServicesClient;
using ProtoBuf;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  /// <summary>
  /// Minimal protobuf contract that the tests in this project share; field numbers 1 and 2 fix its
  /// wire layout.
  /// </summary>
  [ProtoContract]
  public class StoredItem
  {
    [ProtoMember(1)] public string Name { get; set; }
    /// <summary>
    /// Starts as an empty list so tests can fill it with collection initialisers.
    /// </summary>
    [ProtoMember(2)] public List<int> Values { get; set; } = new List<int>();
  }

  public class BuildTests
  {
    [Fact]
    public void ProtoBufFileRoundTrips()
    {
      // A GUID-based name keeps repeated or parallel runs from using the same file.
      var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
      try
      {
        // Non-ASCII text and a negative value check that strings and signed integers both come
        // back intact.
        DataHelpers.ProtoBufSave(file, new StoredItem { Name = "año", Values = { 1, 300, -5 } });
        var back = DataHelpers.ProtoBufOpen<StoredItem>(file);
        Assert.Equal("año", back.Name);
        Assert.Equal(new[] { 1, 300, -5 }, back.Values);
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void MicrophoneCheckReportsEachDeviceState()
    {
      try
      {
        // States are checked from absent, through muted, to two low levels, and each must give its
        // own message.
        SimulatedCaptureDevice.Present = false;
        Assert.StartsWith("Unable to find an active microphone", SpeechInfo.CheckMicrophoneStatus());

        SimulatedCaptureDevice.Present = true;
        SimulatedCaptureDevice.Muted = true;
        Assert.StartsWith("The system microphone is muted", SpeechInfo.CheckMicrophoneStatus());

        SimulatedCaptureDevice.Muted = false;
        SimulatedCaptureDevice.Level = 0.1f;
        Assert.StartsWith("Your microphone volume is set very low", SpeechInfo.CheckMicrophoneStatus());

        SimulatedCaptureDevice.Level = 0.3f;
        Assert.StartsWith("Your microphone volume setting is low", SpeechInfo.CheckMicrophoneStatus());

        // At 0.8 no problem is reported, so the check returns an empty string.
        SimulatedCaptureDevice.Level = 0.8f;
        Assert.Equal(string.Empty, SpeechInfo.CheckMicrophoneStatus());
      }
      finally
      {
        // Restores a present, unmuted device at full level so other tests start from known static
        // state.
        SimulatedCaptureDevice.Present = true;
        SimulatedCaptureDevice.Muted = false;
        SimulatedCaptureDevice.Level = 1f;
      }
    }
  }
}
