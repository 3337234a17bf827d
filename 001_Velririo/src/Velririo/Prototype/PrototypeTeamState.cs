/*
 * Team states in a match: none, attacking, defending, kickoff.
 */
namespace Velririo.Prototype
{
    public enum PrototypeTeamState
    {
        NONE = 0,
        ATTACKING,
        DEFENDING,
        KICKOFF,
    }
}
