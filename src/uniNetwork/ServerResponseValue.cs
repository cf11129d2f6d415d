/*
 * Server response codes, with None as zero followed by three specific outcomes.
 */
namespace uniNetwork
{
    public enum ServerResponseValue
    {
        None = 0,
        AllSlotsFull = 1,
        HasMatchWithOpponent = 2,
        OpponentNotFound = 3,        
    }
}
