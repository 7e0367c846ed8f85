/*
 * What the transport reports to its owner: status changes, events and operation responses.
 * OnStatusChanged may arrive on socket and timer threads.
 */
namespace BeamNetworking
{
    public interface IBeamPeerListener
    {
        void OnStatusChanged(StatusCode statusCode);

        void OnEvent(EventData eventData);

        void OnOperationResponse(OperationResponse operationResponse);
    }
}
