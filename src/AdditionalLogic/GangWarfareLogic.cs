/*
 * Declares an empty GangWarfareLogic class with no members or behavior.
 */
namespace EPR.AdditionalLogic
{
    class GangWarfareLogic
    {
    }
}
