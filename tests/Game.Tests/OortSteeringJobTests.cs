/*
 * Drives the own asteroid's manoeuvres through AsteroidMovementView's static calls, checking what
 * each request carries and what base 1 holds once it is answered. Every test logs in again with
 * the login text rewritten so base 1 is already moving, and catches the requests it sends in
 * _sent. Order matters throughout: a request has to be in _sent before BaseLogin.Answer can reply
 * to it, and the base shows a new course only after the follow-up LoadBasesData is answered too.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using UnityEngine;
using Xunit;

// Steering the own asteroid (base 1 of the stand-in's ServerReady, BaseLogin) as the cloud's asteroid panel
// (OortAsteroidUIView) does through AsteroidMovementView: a new course (2601), a flight to a point priced by
// the server (2604) and started (2605), the course under way accelerated (2602); each started manoeuvre loads the base again, whose reply sets its course.
[Collection("Engine")]
public class OortSteeringJobTests : IDisposable
{
    /// <summary>
    /// Every command sent during the test, in order; _sent.Last(command) picks the newest of one
    /// kind, and the RunUntil conditions compare it with null to wait for a request to leave.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();

    public OortSteeringJobTests()
    {
        // The plain location of the login text becomes a movementStorage with a one-step maneuver
        // at speed 10 and bearing 90, which the accelerate test needs as CurrManeur; Replace acts
        // only on an exact match, so the spacing here must match the login text.
        BaseLogin.LogIn(text => text.Replace("\"location\": { \"lng\": 0, \"lat\": 0 },", "\"movementStorage\": { \"location\": { \"lng\": 0, \"lat\": 0 }, \"movement\": { \"maneuver\": {" // a turn under way
            + " \"initialSpeed\": 0, \"initialBearing\": 0, \"accelerated\": false, \"bearing\": 90, \"speed\": 10, \"endTime\": 4102444800000, \"steps\": { \"4102444800000\": { \"speed\": 10, \"bearing\": 90 } } } } },"));
        StandInEngine.Place<OortHighlightManager>("OortHighlightManager"); // the cloud scene's, which the course preview reads
        StandInEngine.Place<TrajectoryPreview>("TrajectoryPreview");
        // Hooked after the login, so _sent holds only the requests this test makes.
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    /// <summary>
    /// The sink is unhooked first so nothing sent during teardown lands in the list; the view is
    /// destroyed before logging out.
    /// </summary>
    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AsteroidMovementView.Destroy();
        BaseLogin.LogOut();
    }

    /// <summary>
    /// Plans a turn to bearing 90 and starts it on base 1, then prices and starts a flight to the
    /// point (5, 6), answering each request in the order the view sends them.
    /// </summary>
    [Fact]
    public void ANewCourseAndAFlightToAPricedPointAreSentAndTheBaseLoadedAgain()
    {
        // SetPlannedAngle fills plannedManeuver, which is what StartNormalManeur sends; planned
        // keeps this object so the test can later show it was replaced.
        AsteroidMovementView.SetPlannedAngle(90);
        ManeurModel planned = AsteroidMovementView.plannedManeuver;
        bool? turned = null;
        // The callback's bool? stays null until a reply reaches it, so true at the end proves the
        // OortMakeManeuver answer got through.
        AsteroidMovementView.StartNormalManeur(1, AsteroidMovementView.plannedManeuver, ok => turned = ok);
        CommandData turn = _sent.Last(ServerCommand.OortMakeManeuver);
        // The empty reply to the turn leads to a LoadBasesData, answered with a partial base at
        // (3, 4) moving at bearing 90 and speed 5, the values checked below instead of the login's
        // speed 10.
        BaseLogin.Answer(turn, "{}");
        BaseLogin.Answer(_sent.Last(ServerCommand.LoadBasesData), "{\"isPartial\": true, \"data\": [{\"movementStorage\": {\"location\": {\"lng\": 3, \"lat\": 4}, \"movement\": {\"bearing\": 90, \"speed\": 5}}}]}");

        Assert.Equal(90, turn.GetInt("bearing"));
        Assert.True(turned);
        IReadonlyBaseModel reloaded = AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(1); // the new course shows
        Assert.Equal(new[] { 90, 5 }, new[] { reloaded.Movement.CurrBearing, reloaded.Movement.CurrSpeed });
        Assert.Equal(3f, reloaded.Location.Longitude);
        Assert.NotSame(planned, AsteroidMovementView.plannedManeuver); // a new plan from the asteroid's course, for the panel's next plan
        // Equal start and end bearings mean the fresh plan holds no turn yet.
        Assert.Equal(AsteroidMovementView.plannedManeuver.StartBearing, AsteroidMovementView.plannedManeuver.EndBearing);

        // -1 marks that no price arrived; of the duration, energy and minerals the event passes,
        // the handler keeps only the minerals.
        long priced = -1;
        Action<long, int, int> onPrice = (duration, energy, minerals) => priced = minerals;
        AsteroidMovementView.OnFlightPriceFromServerReceived += onPrice;
        try
        {
            AsteroidMovementView.SetDestinationCoo(new OortLocationModel(5f, 6f));
            // The price request does not leave at once: UpdateWaitingToUpdatePriceToPoint must be
            // called on frames until it sends GetTimeForManeuverToSpecificPoint, within RunUntil's
            // limit of 3.
            AsteroidMovementView.StartWaitingToUpdatePriceToPoint(null);
            Assert.True(StandInEngine.RunUntil(() => { AsteroidMovementView.UpdateWaitingToUpdatePriceToPoint(); return _sent.Last(ServerCommand.GetTimeForManeuverToSpecificPoint) != null; }, 3f));
            // The reply's 40 minerals both reach OnFlightPriceFromServerReceived and stay in the
            // view, so CalcManeurMineralsPrice gives 40 afterwards as well.
            BaseLogin.Answer(_sent.Last(ServerCommand.GetTimeForManeuverToSpecificPoint), "{\"data\": {\"endTime\": 4102444800000, \"energy\": 30, \"minerals\": 40}}");
        }
        finally
        {
            // Removed in finally because the event is static and would otherwise outlive this
            // test.
            AsteroidMovementView.OnFlightPriceFromServerReceived -= onPrice;
        }
        Assert.Equal(40, priced);
        Assert.Equal(40, AsteroidMovementView.CalcManeurMineralsPrice());

        // Counted before the flight, so the check at the end proves this flight's reply loaded the
        // base again.
        int loads = _sent.FindAll(c => c.GetServerCommand() == ServerCommand.LoadBasesData).Count;
        // TargetLocation is the point SetDestinationCoo set, which the sent lng 5 and lat 6
        // confirm.
        AsteroidMovementView.StartFlightToCoo(1, AsteroidMovementView.plannedManeuver.TargetLocation, null);
        CommandData flight = _sent.Last(ServerCommand.CreateManeuverToSpecificPoint);
        BaseLogin.Answer(flight, "{}");

        Assert.Equal(5f, flight.GetFloat("lng"));
        Assert.Equal(6f, flight.GetFloat("lat"));
        Assert.True(_sent.FindAll(c => c.GetServerCommand() == ServerCommand.LoadBasesData).Count > loads);
    }

    /// <summary>
    /// The maneuver already under way is accelerated only after the confirmation popup's yes; the
    /// request names base 1 and its reply loads the base again.
    /// </summary>
    [Fact]
    public void TheCourseUnderWayIsAcceleratedAfterConfirmation()
    {
        // Precondition from the rewritten login: without a CurrManeur there is nothing to
        // accelerate.
        Assert.NotNull(AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(1).Movement.CurrManeur);
        bool? accelerated = null;
        AsteroidMovementView.AccelerateManeurAfterConfirmation(ok => accelerated = ok); // the asteroid panel's accelerate
        // Pressing yes is what sends OortAccelerateManeuver, so the request is looked up only
        // after it.
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        CommandData accelerate = _sent.Last(ServerCommand.OortAccelerateManeuver);
        // Counted after the request but before its reply, so any growth below belongs to the
        // reply.
        int loads = _sent.FindAll(c => c.GetServerCommand() == ServerCommand.LoadBasesData).Count;
        BaseLogin.Answer(accelerate, "{}");

        Assert.Equal(1, accelerate.GetLong("baseId"));
        Assert.True(accelerated);
        Assert.True(_sent.FindAll(c => c.GetServerCommand() == ServerCommand.LoadBasesData).Count > loads);
    }
}
