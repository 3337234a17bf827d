/*
 * Holds the local and network FSM templates for field players and goalkeepers, exposed through a
 * static Instance that each Awake overwrites.
 */
using UnityEngine;

public class FsmMaster : MonoBehaviour {

    public FsmTemplate FieldPlayerFsmTemplate;
    public FsmTemplate GoalkeeperFsmTemplate;

    public FsmTemplate NetworkFieldPlayerFsmTemplate;
    public FsmTemplate NetworkGoalkeeperFsmTemplate;

    public static FsmMaster Instance;

    void Awake() {
        Instance = this;
    }
}
