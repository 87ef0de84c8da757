// The host's part: loads the plug-in as BepInEx does, builds one scene as the game would, runs it and
// prints what happened.
using System;
using AdultSupervision;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

// Loads the plug-in by adding its component to a loader object, then builds one scene holding the
// local player, a room-view guide and a second guide that is not a room view. It runs two frames,
// then calls targeting, holding, sprint, teleport and warp on the guides and prints each result.
// The ragdoll gets its three parts before any frame runs, so the first Update already finds them.
// Time.time is set by hand, and the forced-target timing reads it.
GameObject loader = new();
loader.AddComponent<AdultSupervisionPlugin>();

Scene scene = new();
Character player = AddCharacter("Scout", false, false);
// Set before any frame, because Update starts from the local player's scene; while it is null, no
// room guide is found.
Character.localCharacter = player;
Character roomGuide = AddCharacter("Scoutmaster", true, true);
Scoutmaster room = roomGuide.GetComponent<Scoutmaster>();
Scoutmaster second = AddCharacter("Second Scoutmaster", true, false).GetComponent<Scoutmaster>();

GameObject ragdollObject = new(parent: roomGuide.gameObject);
CharacterRagdoll ragdoll = ragdollObject.AddComponent<CharacterRagdoll>();

for (int i = 0; i < 3; i++)
{
    GameObject part = new(parent: ragdollObject);
    part.AddComponent<Rigidbody>();
    ragdoll.partList.Add(part.AddComponent<Bodypart>());
}

// Update is private, so it is reached by name through SendMessage.
loader.SendMessage("Update");
loader.SendMessage("Update");
Console.WriteLine($"Ragdoll damping after two frames: {ragdoll.partList[0].Rig.linearDamping}");

Time.time = 120f;
// Forced for 30 s at time 120 on the second guide, not the room guide; the print shows where it
// lands.
second.SetCurrentTarget(player, 30f);
Console.WriteLine($"Room guide targets {Name(room.currentTarget)}, the second guide {Name(second.currentTarget)}.");
room.SetCurrentTarget(null);
room.HoldPlayer();
Console.WriteLine($"After a clear the room guide targets {Name(room.currentTarget)} and holds {Name(room.heldPlayer)}.");

roomGuide.input.sprintIsPressed = true;
roomGuide.input.movementInput = new Vector2(0f, 1f);
Console.WriteLine($"Room guide sprints: {roomGuide.CheckSprint()}");

room.TeleportFarAway();
roomGuide.WarpPlayerRPC(new Vector3(0f, 2000f, 0f));
Console.WriteLine($"Room guide after teleport and warp: {roomGuide.transform.position}");

// 151 lies past 120 + 30, so the window forced at 120 has run out by this HoldPlayer call.
Time.time = 151f;
room.heldPlayer = null;
room.HoldPlayer();
Console.WriteLine($"After the 30 s the room guide holds {Name(room.heldPlayer)}.");

Character AddCharacter(string name, bool guide, bool roomView)
{
    GameObject gameObject = new(scene);
    PhotonView view = gameObject.AddComponent<PhotonView>();
    view.IsRoomView = roomView;
    view.IsMine = true;
    Character character = gameObject.AddComponent<Character>();
    character.characterName = name;

    if (guide)
    {
        gameObject.AddComponent<Scoutmaster>();
    }

    return character;
}

static string Name(Character? character) => character != null ? character.characterName : "nobody";
