// Stand-in for the game's own classes that the plug-in uses. Each method that the plug-in patches does
// the least that shows its effect, and is never inlined, so that a call always passes through the patch.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public class Character : MonoBehaviour
{
    public static Character localCharacter;

    public string characterName;
    public CharacterData data = new();
    public CharacterInput input = new();

    public PhotonView photonView => GetComponent<PhotonView>();

    // The game's own sprint check, which never lets a guide sprint.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckSprint() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WarpPlayerRPC(Vector3 position) => transform.position = position;
}

public class CharacterData
{
    public bool dead;
    public bool isClimbing;
    public bool isRopeClimbing;
    public bool isVineClimbing;
}

public class CharacterInput
{
    public bool sprintIsPressed;
    public Vector2 movementInput;
}

public class CharacterRagdoll : MonoBehaviour
{
    public List<Bodypart> partList = new();
}

public class Bodypart : MonoBehaviour
{
    public Rigidbody Rig => GetComponent<Rigidbody>();
}

public class Scoutmaster : MonoBehaviour
{
    public Character currentTarget;

    // Whom the last HoldPlayer grabbed.
    public Character heldPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCurrentTarget(Character setCurrentTarget, float forceForTime = 0f)
    {
        GetComponent<PhotonView>().RPC(
            nameof(RPCA_SetCurrentTarget),
            RpcTarget.All,
            setCurrentTarget != null ? setCurrentTarget.photonView.ViewID : -1,
            forceForTime);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_SetCurrentTarget(int targetViewID, float forceForTime)
    {
        PhotonView view = PhotonView.Find(targetViewID);
        currentTarget = view != null ? view.GetComponent<Character>() : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HoldPlayer() => heldPlayer = currentTarget;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TeleportFarAway() => GetComponent<Character>().WarpPlayerRPC(new Vector3(0f, 5000f, 0f));
}
