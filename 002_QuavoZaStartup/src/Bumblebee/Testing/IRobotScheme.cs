/*
 * A simulated run passed to IEntryPoint.ActivateRobot: an action sequence, a pulse interval and a
 * status, plus Trace overloads that record keyed information, optionally with a duration.
 */
using System;
using SimulatorConfiguration = QuavoZa.Startup.SimulatorConfiguration;

namespace QuavoZa.Startup.Bumblebee.Testing
{
	public interface IRobotScheme
	{
		SimulatorConfiguration.SimulatorActionEnum[] GetSimulatorActionSequence();
		TimeSpan PulseInterval { get; }
		SimulatorConfiguration.SimulatorStatusEnum Status { get; }
		void Trace(SimulatorConfiguration.TraceTypeEnum traceType, string traceKey, string information);
		void Trace(SimulatorConfiguration.TraceTypeEnum traceType, string traceKey, string information, TimeSpan duration);
	}
}
