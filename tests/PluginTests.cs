/*
 * Checks the plug-in's behaviour on guides built in a test scene. The tests cover which guide a
 * forced target lands on and how long it lasts, and that a guide outside the player's scene or not
 * owned here is left to the game. They also check that teleports and out-of-world warps are
 * stopped only for the owned room guide, and that ragdoll damping waits for parts to exist.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using AdultSupervision;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The plug-in is loaded once, as the example loads it; each test builds its own scene with a local player.
public class PluginTests
{
    /// <summary>
    /// Shared by every test, so each SendMessage("Update") reaches the same plug-in instance.
    /// </summary>
    private static readonly GameObject Loader = new();
    private readonly Scene _scene = new();
    private readonly Character _player;

    static PluginTests()
    {
        Loader.AddComponent<AdultSupervisionPlugin>();
    }

    public PluginTests()
    {
        _player = AddCharacter(false, false);
        Character.localCharacter = _player;
        // The clock starts at 100, so a 30 s window forced now ends at 130.
        Time.time = 100f;
    }

    [Fact]
    public void ForcedTargetOnSecondGuideGoesToRoomGuide()
    {
        Scoutmaster second = AddCharacter(true, false).GetComponent<Scoutmaster>();
        Scoutmaster room = AddCharacter(true, true).GetComponent<Scoutmaster>();

        // A zero duration forces nothing, so the room guide stays untargeted.
        second.SetCurrentTarget(_player, 0f);
        Assert.Null(room.currentTarget);

        // With a duration, the target moves from the second guide to the room guide.
        second.SetCurrentTarget(_player, 30f);
        Assert.Same(_player, room.currentTarget);
        Assert.Null(second.currentTarget);
    }

    [Fact]
    public void ForcedTargetHoldsForItsTimeOnly()
    {
        Scoutmaster room = AddCharacter(true, true).GetComponent<Scoutmaster>();

        room.SetCurrentTarget(_player, 30f);
        // Within the window, both a clear with null and a zero-duration call leave the forced
        // target in place.
        room.SetCurrentTarget(null);
        room.SetCurrentTarget(_player, 0f);
        room.HoldPlayer();
        Assert.Same(_player, room.currentTarget);
        Assert.Same(_player, room.heldPlayer);

        room.heldPlayer = null;
        // At exactly 130 (100 + 30) the window is over, so HoldPlayer no longer takes the player.
        Time.time = 130f;
        room.HoldPlayer();
        Assert.Null(room.heldPlayer);

        room.SetCurrentTarget(_player, 0f);
        Assert.Null(room.currentTarget);

        // A fresh window still holds no one once the player is dead.
        room.SetCurrentTarget(_player, 30f);
        _player.data.dead = true;
        room.HoldPlayer();
        Assert.Null(room.heldPlayer);
    }

    [Fact]
    public void RoomGuideOutsidePlayerSceneIsLeftToTheGame()
    {
        // A new Scene value puts this guide outside the local player's scene, so targeting and
        // sprint stay the game's.
        Character guide = AddCharacter(true, true, new Scene());
        guide.input.sprintIsPressed = true;
        guide.input.movementInput = new Vector2(0f, 1f);

        guide.GetComponent<Scoutmaster>().SetCurrentTarget(_player, 30f);

        Assert.Null(guide.GetComponent<Scoutmaster>().currentTarget);
        Assert.False(guide.CheckSprint());
    }

    [Fact]
    public void RoomGuideOwnedHereSprintsForwardUnlessClimbing()
    {
        Character guide = AddCharacter(true, true);
        guide.input.sprintIsPressed = true;
        guide.input.movementInput = new Vector2(0f, 1f);
        Assert.True(guide.CheckSprint());

        // Climbing turns off the forced sprint even for the owned room guide.
        guide.data.isClimbing = true;
        Assert.False(guide.CheckSprint());

        guide.data.isClimbing = false;
        // Once the view is not owned here, sprint falls back to the game's check and reads false.
        guide.photonView.IsMine = false;
        Assert.False(guide.CheckSprint());
    }

    [Fact]
    public void OnlyRoomGuideOwnedHereSkipsTeleportFarAway()
    {
        Character room = AddCharacter(true, true);
        Character other = AddCharacter(true, false);

        room.GetComponent<Scoutmaster>().TeleportFarAway();
        other.GetComponent<Scoutmaster>().TeleportFarAway();

        // The room guide is still at its start height, while the other guide is sent at least 1000
        // up.
        Assert.Equal(0f, room.transform.position.y);
        Assert.True(other.transform.position.y >= 1000f);
    }

    [Fact]
    public void WarpOutOfWorldIsStoppedAndLoggedOnceForRoomGuide()
    {
        Character room = AddCharacter(true, true);
        TextWriter console = Console.Out;
        StringWriter log = new();
        // Console output is captured, so the log lines can be counted and the writer restored
        // afterwards.
        Console.SetOut(log);

        room.WarpPlayerRPC(new Vector3(0f, 1000f, 0f));
        room.WarpPlayerRPC(new Vector3(0f, 2000f, 0f));
        // The player's own warp to the same height goes through untouched.
        _player.WarpPlayerRPC(new Vector3(0f, 1000f, 0f));
        Console.SetOut(console);

        Assert.Equal(0f, room.transform.position.y);
        Assert.Equal(1000f, _player.transform.position.y);
        // Two stopped warps on the room guide give only one log line.
        Assert.Single(Regex.Matches(log.ToString(), "Prevented out-of-world warp"));

        // 999 passes where 1000 was stopped, so the limit lies between the two heights.
        room.WarpPlayerRPC(new Vector3(0f, 999f, 0f));
        Assert.Equal(999f, room.transform.position.y);
    }

    [Fact]
    public void RagdollDampingWaitsForPartsAndIsAddedOnce()
    {
        CharacterRagdoll ragdoll = new GameObject(parent: AddCharacter(true, true).gameObject).AddComponent<CharacterRagdoll>();
        // This frame sees no parts yet, so the damping must still be applied once parts appear.
        Loader.SendMessage("Update");

        GameObject part = new(parent: ragdoll.gameObject);
        part.AddComponent<Rigidbody>();
        ragdoll.partList.Add(part.AddComponent<Bodypart>());
        Loader.SendMessage("Update");
        // A second frame shows that running Update again leaves the damping values unchanged.
        Loader.SendMessage("Update");

        // Both linear and angular damping end at 0.1.
        Assert.Equal(0.1f, part.GetComponent<Rigidbody>().linearDamping);
        Assert.Equal(0.1f, part.GetComponent<Rigidbody>().angularDamping);
    }

    private Character AddCharacter(bool guide, bool roomView, Scene? scene = null)
    {
        // Defaults to the test's own scene, which the plug-in reaches through the local player.
        GameObject gameObject = new(scene ?? _scene);
        PhotonView view = gameObject.AddComponent<PhotonView>();
        view.IsRoomView = roomView;
        view.IsMine = true;
        Character character = gameObject.AddComponent<Character>();

        if (guide)
        {
            gameObject.AddComponent<Scoutmaster>();
        }

        return character;
    }
}
