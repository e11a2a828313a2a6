/*
 * Builds spline trajectories and asteroids from one init packet, keeps both keyed by id, and moves
 * every tracked asteroid each frame. Awake disables the component so Update cannot run before Init
 * has created the dictionaries. Init adds splines before asteroids because each asteroid resolves
 * its trajectory against the spline table, then re-enables the component. DestroyAsteroid explodes
 * and unregisters one asteroid. Destroy sends every remaining one back to the pool and empties the
 * table.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle;
using Battle.TrajectoryMath;
using Astrolords.Datatypes;
using UnityEngine;
using System;

public class AsteroidManager : MonoBehaviour
{
    public IEnumerable<SplineTrajectory> Splines
    {
        get { return _splinesDictionary.Values; }
    }
    private Dictionary<int, SplineTrajectory> _splinesDictionary;
    private Dictionary<int, Asteroid> _asteroidsDictionary;

    /// <summary>
    /// Bound in Init to the dictionary's live Values view, so Update sees asteroids added or
    /// removed later without rebinding.
    /// </summary>
    private IEnumerable<Asteroid> _asteroids;
    public IEnumerable<Asteroid> Asteroids
    {
        get { return _asteroidsDictionary.Values; }
    }

    /// <summary>
    /// To use this class call this method and provide all asteroids and splines in one packet.
    /// </summary>
    public void Init(CommandData data)
    {
        _splinesDictionary = new Dictionary<int, SplineTrajectory>();
        _asteroidsDictionary = new Dictionary<int, Asteroid>();
        _asteroids = _asteroidsDictionary.Values;

        // Both splines and asteroids get this same creation time of 0.
        const int creationServerTime = 0;
        var serverTime = AppGlobalVariables.ServerTick;

        // Must come first: AddAsteroid hands _splinesDictionary to each Asteroid constructor,
        // which looks up its spline there.
        AddSplines(data.GetArray("splines"), creationServerTime);
        AddAsteroids(data.GetArray("asteroids"), creationServerTime);

        // Turns on Update, which Awake disabled.
        enabled = true;
    }

    void Awake()
    {
        enabled = false;
    }

    void Update()
    {
        foreach (var asteroid in _asteroids)
        {
            asteroid.Update();
            if (AppGlobalVariables.DebugDrawGeometryInBattle) DebugPanel.DrawCircle(asteroid.Position, asteroid.Size, Color.yellow, 0);
        }
    }

    private void AddAsteroids(ArrayList asteroids, long creationServerTime)
    {
        if (asteroids == null) Debug.LogError("Asteroids parameter is null");
        foreach (CommandData asteroid in asteroids)
        {
            AddAsteroid(asteroid, creationServerTime);
        }
    }

    private void AddSplines(ArrayList splines, long creationServerTime)
    {
        if (splines == null) Debug.LogError("AddSplines parameter is null");
        foreach (CommandData spline in splines)
        {
            var trajectory = new SplineTrajectory(spline, creationServerTime);
            // Dictionary.Add throws on a duplicate spline id.
            _splinesDictionary.Add(trajectory.Id, trajectory);
        }
    }

    public void AddAsteroid(CommandData data, long creationServerTime)
    {
        // The manager's own transform becomes the parent of the asteroid's visual object.
        var asteroid = new Asteroid(data, _splinesDictionary, transform, creationServerTime);
        // Dictionary.Add throws if an asteroid with this id is already registered.
        _asteroidsDictionary.Add(asteroid.Id, asteroid);
    }

    public void DestroyAsteroid(int asteroidId)
    {
        Asteroid asteroid = GetAsteroid(asteroidId);
        // An unknown id has already been logged as a warning by GetAsteroid, so the call does
        // nothing.
        if (asteroid == null) return;
        asteroid.Explode();
        _asteroidsDictionary.Remove(asteroid.Id);
    }

    public void Destroy()
    {
        foreach (var asteroid in _asteroidsDictionary.Values)
        {
            if (asteroid != null) asteroid.Destroy();
        }
        // Cleared after the loop, because removing entries while enumerating Values would throw.
        _asteroidsDictionary.Clear();
    }

    public Asteroid GetAsteroid(int asteroidId)
    {
        // A missing id returns null with a warning instead of the KeyNotFoundException the indexer
        // would throw.
        if (!_asteroidsDictionary.ContainsKey(asteroidId))
        {
            Debug.LogWarning(string.Format("Cannot find asteroid with id: {0}", asteroidId));
            return null;
        }
        
        return _asteroidsDictionary[asteroidId];
    }

    public void ShowAsteroids(bool show)
    {
        throw new NotImplementedException("this method is not implemented yet");
    }
}
