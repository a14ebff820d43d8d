/*
 * Declares an empty subclass of InstanceInfo that adds no members.
 */
namespace BetBot
{
    public class CreateNewInstance : InstanceInfo
    {

    }
}
