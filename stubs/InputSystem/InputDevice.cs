// Stand-in for the Input System's controls, devices and the XR haptic command: the XR controllers of the hands, which take
// the haptic impulse command and keep the last one.
using System.Collections.Generic;
using UnityEngine.InputSystem.XR.Haptics;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public InputDevice device => this as InputDevice;
    }

    public class InputDevice : InputControl
    {
        static readonly Dictionary<string, InputDevice> s_Controllers = new Dictionary<string, InputDevice>();

        string m_Usage;

        /// <summary>The last haptic impulse: its motor channel, amplitude and duration.</summary>
        public int channel;
        public float amplitude, duration;

        // The XR controller of a usage (LeftHand, RightHand).
        internal static InputDevice Controller(string usage)
            => s_Controllers.TryGetValue(usage, out InputDevice device) ? device : s_Controllers[usage] = new InputDevice { m_Usage = usage };

        // 0 for a command the device takes; -1, as a device answers a command it does not support.
        public long ExecuteCommand<TCommand>(ref TCommand command) where TCommand : struct
        {
            if (!(command is SendHapticImpulseCommand haptic))
                return -1;
            (channel, amplitude, duration) = (haptic.channel, haptic.amplitude, haptic.duration);
            return 0;
        }

        public override string ToString() => "XRController {" + m_Usage + "} (last haptic impulse: channel " + channel + ", amplitude " + amplitude + ", duration " + duration + ")";
    }
}

namespace UnityEngine.InputSystem.XR.Haptics
{
    public struct SendHapticImpulseCommand
    {
        public int channel;
        public float amplitude;
        public float duration;

        public static SendHapticImpulseCommand Create(int motorChannel, float motorAmplitude, float motorDuration)
            => new SendHapticImpulseCommand { channel = motorChannel, amplitude = motorAmplitude, duration = motorDuration };
    }
}
