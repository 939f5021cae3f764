namespace com.garnonex.service.Event
{
    /// <summary>Polls a queue and hands each event to its receiver.</summary>
    public interface EventListener
    {
    }

    /// <summary>
    /// Takes the events that reach a producer; the listener calls the receiver's one public method
    /// whose parameter is the event's type.
    /// </summary>
    public interface ProducerReceiver { }

    /// <summary>Takes the events that reach a provider, dispatched like ProducerReceiver.</summary>
    public interface ProviderReceiver { }
}
