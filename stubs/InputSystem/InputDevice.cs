// Stand-in for the Input System's controls, devices and the XR haptic command: no device is connected, so none takes a command.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public InputDevice device { get; }
    }

    public class InputDevice : InputControl
    {
        // The answer a device gives to a command it does not support.
        public long ExecuteCommand<TCommand>(ref TCommand command) where TCommand : struct => -1;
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
