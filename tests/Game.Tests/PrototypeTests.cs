using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

public class PrototypeTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this reset runs before every test.
    /// </summary>
    public PrototypeTests() => Host.Reset();

    static GameObject Child(string name, Transform parent, float x, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // These are local coordinates, which is what the door assertions read.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    [Fact]
    public void Camera_ReachesFirstBattle_StopsBobbing_AndVSScreenClosesFlashesAndLoadsStrategyMenu()
    {
        TestO_Camera cam = null;
        TestBobbingMovemenyt party = null;
        TestVSScreen vs = null;
        Host.Scene("StrategyMenuSoltemex", () => new GameObject("Battle"));
        Host.Build(() =>
        {
            vs = new GameObject("VSScreen").AddComponent<TestVSScreen>();
            vs.leftSlidingDoor = Child("LeftDoor", vs.transform, -30);
            vs.rightSlidingDoor = Child("RightDoor", vs.transform, 10);
            vs.vsText = Child("VSText", vs.transform, 0);
            vs.slidingDoorSpeed = 40;
            party = new GameObject("Party").AddComponent<TestBobbingMovemenyt>();
            party.bobbingLength = 0.5f;
            party.bobbingSpeed = 1;
            cam = new GameObject("Main Camera").AddComponent<TestO_Camera>();
            (cam.speed, cam.firstBattleLocation, cam.bobbing, cam.vsScreenScript) = (10, 5, party, vs);
        });
        GameObject left = vs.leftSlidingDoor, right = vs.rightSlidingDoor, text = vs.vsText;

        // At speed 10 toward x 5, the camera arrives after about 0.5 seconds. The range up to 5.2
        // leaves room for the last frame's step.
        Host.Run(0.6f);
        float x = cam.transform.position.x, y = party.transform.position.y;
        Assert.InRange(x, 5f, 5.2f);
        Assert.False(party.bob);
        Assert.False(text.activeSelf);
        Host.Run(0.35f);
        // Once it has arrived, neither the camera nor the party moves any further.
        Assert.Equal((x, y), (cam.transform.position.x, party.transform.position.y));
        // The right door starts at local x 10 and moves at 40 units per second, so a value between
        // -9 and -4 means it has been sliding for about 0.35 to 0.48 seconds.
        Assert.InRange(right.transform.localPosition.x, -9f, -4f);

        Host.Run(0.4f);
        Assert.Equal(("StrategyMenuSoltemex", 4), (SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().buildIndex));
        Assert.True(cam == null && GameObject.Find("Battle") != null);
        Assert.True(text.activeSelf);
        // The left door started at -30 and the right door at 10, and both have now stopped near
        // -10 to -11, which means the doors are closed.
        Assert.InRange(left.transform.localPosition.x, -10.86f, -10f);
        Assert.InRange(right.transform.localPosition.x, -11.5f, -10.69f);

        Host.Run(2.1f);
        Assert.True(vs != null && left.transform.localPosition.x < -11 && right.transform.localPosition.x > -10); // the doors open
        Host.Run(0.6f);
        // After about 3.5 seconds of simulated time, the VS screen and its doors are destroyed,
        // while the loaded scene stays active.
        Assert.True(vs == null && left == null);
        Assert.Equal("StrategyMenuSoltemex", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Warning"));
    }

    [Fact]
    public void BobbingMovement_GoesUpByBobbingLengthAndBack()
    {
        TestBobbingMovemenyt party = null;
        Host.Build(() =>
        {
            party = new GameObject("Party").AddComponent<TestBobbingMovemenyt>();
            party.transform.position = new Vector3(0, 2, 0);
            (party.bobbingLength, party.bobbingSpeed) = (0.5f, 1);
        });
        // The test tracks the lowest and highest y and counts how often the direction of motion
        // reverses, starting from the assumption that it moves upward.
        float min = 2, max = 2, last = 2;
        int turns = 0, direction = 1;
        for (int i = 0; i < 180; i++)
        {
            Host.Frame();
            float y = party.transform.position.y;
            (min, max) = (System.Math.Min(min, y), System.Math.Max(max, y));
            // A turn is counted only when y moves against the current direction. A frame with no
            // change gives sign 0 and is ignored.
            if (System.Math.Sign(y - last) == -direction) { turns++; direction = -direction; }
            last = y;
        }
        // The peak is the start (2) plus bobbingLength (0.5), and y never goes below the start.
        // Five or six turns means about three up-and-down cycles in 180 frames.
        Assert.InRange(max, 2.5f, 2.52f);
        Assert.InRange(min, 1.98f, 2f);
        Assert.InRange(turns, 5, 6);
    }

    [Theory]
    [InlineData(false, 3f)]
    [InlineData(true, 0f)]
    public void PauseTestScript_SetsTimeScale_AndTheMovingSquareMovesOnlyUnpaused(bool isPaused, float moved)
    {
        TestMovementScript square = null;
        Host.Build(() =>
        {
            square = new GameObject("Square").AddComponent<TestMovementScript>();
            square.speedUnitsPerSecond = 3;
            var pause = new GameObject("Pause").AddComponent<PauseTestScript>();
            // isPaused is a private field, so reflection sets it before the first frame.
            typeof(PauseTestScript).GetField("isPaused", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pause, isPaused);
        });
        Time.timeScale = isPaused ? 1 : 0;
        Host.Frame();
        Assert.Equal(isPaused ? 0f : 1f, Time.timeScale);

        float x = square.transform.position.x;
        Host.Run(1f);
        // At 3 units per second, one second unpaused moves the square 3 units, and paused it moves
        // 0. The comparison uses 3 decimal places.
        Assert.Equal(x + moved, square.transform.position.x, 3);
    }

    [Fact]
    public void SquareSender_SendsItsNextChildBackToItself_EverySecondsBeforeSpawns()
    {
        TestSquareSender sender = null;
        Transform[] squares = null;
        Host.Build(() =>
        {
            sender = new GameObject("Sender").AddComponent<TestSquareSender>();
            sender.transform.position = new Vector3(5, 2, 0);
            sender.secondsBeforeSpawns = 0.5f;
            // The three children sit at local y 1, 2 and 3, which is world y 3, 4 and 5 under the
            // sender at (5, 2).
            squares = Enumerable.Range(0, 3).Select(i => Child("Square" + i, sender.transform, 0, i + 1).transform).ToArray();
            foreach (var s in squares) s.gameObject.AddComponent<TestMovementScript>().speedUnitsPerSecond = 4;
        });
        // Each frame is 0.25 seconds, so the 0.5-second setting spans two frames.
        void Frames(int n) { for (int i = 0; i < n; i++) Host.Frame(0.25f); }

        Frames(3);
        // After 0.75 seconds only the first square has been moved back to the sender's y of 2. Its
        // x is between 5 and 6 because it has moved right at 4 units per second since then.
        Assert.Equal(new[] { 2f, 4f, 5f }, squares.Select(s => s.position.y));
        Assert.InRange(squares[0].position.x, 5f, 6f);
        Frames(3);
        Assert.Equal(new[] { 2f, 2f, 5f }, squares.Select(s => s.position.y));
        Frames(3);
        Assert.Equal(2f, squares[2].position.y);
        Frames(2);
        // By now the first square has moved for about 2 seconds at 4 units per second from x near
        // 5, which takes it past 12.
        Assert.True(squares[0].position.x > 12);
        Frames(1);
        // The next send goes back to the first child, so the cycle starts over.
        Assert.InRange(squares[0].position.x, 5f, 6f);
    }

    [Fact]
    public void GoodByeComputer_EachFixedStep_CountsAndInstantiatesAtOrigin()
    {
        GoodByeComputer computer = null;
        var prefab = Host.Prefab("Square");
        prefab.AddComponent<SpriteRenderer>();
        // The prefab is placed at (3, 3) so that the zero-position check shows the clones are put
        // at the origin and do not copy the prefab's position.
        prefab.transform.position = new Vector3(3, 3, 0);
        Host.Build(() =>
        {
            computer = new GameObject("Computer").AddComponent<GoodByeComputer>();
            computer.instantableGameObject = prefab;
        });
        // Ten frames of 0.1 seconds give one second of simulated time. Fifty clones at one per
        // fixed step implies a 0.02-second fixed step.
        for (int i = 0; i < 10; i++) Host.Frame(0.1f);

        var clones = Object.FindObjectsOfType<SpriteRenderer>();
        Assert.Equal(50, clones.Length);
        Assert.All(clones, c => Assert.True(c.name == "Square(Clone)" && c.transform.position == Vector3.zero));
        // The counter in the last warning matches the number of clones.
        Assert.Equal("Warning: Counter in update: 50", Host.Logs.Last(l => l.StartsWith("Warning")));
    }
}
