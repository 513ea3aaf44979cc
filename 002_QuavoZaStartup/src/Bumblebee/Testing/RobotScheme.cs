/*
 * Simulator scheme with a fixed action sequence and pulse interval that always reports Active and
 * forwards every trace to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoZa.Startup.Bumblebee.Testing
{
  public class RobotScheme : IRobotScheme
  {
    public RobotScheme(IEnumerable<SimulatorConfiguration.SimulatorActionEnum> actions, TimeSpan interval, Action<SimulatorConfiguration.TraceTypeEnum, string, string, TimeSpan?> traceTarget)
    {
      _traceTarget = traceTarget;

      // The actions are copied into an array once, so later changes to the source sequence do not
      // affect the scheme.
      arr = actions.ToArray();

      PulseInterval = interval;
    }

    public SimulatorConfiguration.SimulatorActionEnum[] GetSimulatorActionSequence()
    {
      // Returns a new copy on each call, so callers cannot change the stored sequence.
      return arr.ToArray();
    }

    public TimeSpan PulseInterval { get; private set; }

    public SimulatorConfiguration.SimulatorStatusEnum Status
    {
      get { return SimulatorConfiguration.SimulatorStatusEnum.Active; }
    }

    public void Trace(SimulatorConfiguration.TraceTypeEnum traceType, string traceKey, string information)
    {
      // The overload without a duration passes null as the duration.
      _traceTarget(traceType, traceKey, information, null);
    }

    public void Trace(SimulatorConfiguration.TraceTypeEnum traceType, string traceKey, string information, TimeSpan duration)
    {
      _traceTarget(traceType, traceKey, information, duration);
    }

    Action<SimulatorConfiguration.TraceTypeEnum, string, string, TimeSpan?> _traceTarget;

    SimulatorConfiguration.SimulatorActionEnum[] arr;
  }
}
