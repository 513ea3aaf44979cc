/*
 * The process hosting startup, exposing initialisation feedback channels; the resolver reports its
 * progress text through InitProgressFeedback.
 */
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;

namespace QuavoZa.Startup.Bumblebee
{
	public interface IOwnerProcess : IProcess
	{
		IMessageQuestionFeedback InitMessageFeedback { get; }
		IProgressFeedback InitProgressFeedback { get; }
		IExceptionFeedback InitExceptionFeedback { get; }
		bool BeforeStart(IStartupParameters parameters);
	}
}
