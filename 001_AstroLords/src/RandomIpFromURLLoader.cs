/*
 * Resolves a URL's host to its IP addresses once, then gives out one address at a time, starting
 * at a random index and rotating on each retry. MoveToNextIP advances and reports whether every
 * address has been tried, unless looping is allowed. URLs are built by appending the original path
 * and query to the chosen IP.
 */
using System;
using System.Net;
using UnityEngine;

public class RandomIpFromURLLoader
{
    private int _currIPIndex;
    private int _tryInd;
    private IPHostEntry _resolvedIps;
    private string _pathAndQuery;
    private bool _allowLoop;

    public RandomIpFromURLLoader(string url, bool allowLoop)
    {
        _allowLoop = allowLoop;
        Uri inputUri = new Uri(url);
        string host = inputUri.Host;
        _pathAndQuery = inputUri.PathAndQuery;
        _resolvedIps = null;

        try
        {
            _resolvedIps = Dns.GetHostEntry(host);
        }
        catch (Exception e)
        {
            _resolvedIps = null;
            Debug.LogError(e.Message);
        }

        // On a failed lookup the constructor stops here with the list null, and AllIPsTried then
        // reports true.
        if (_resolvedIps == null || _resolvedIps.AddressList.Length <= 0)
        {
            Debug.LogError("Cant find any IP adress for host " + url);
            return;
        }
        // Example: with 3 addresses and Next() returning 7, the first index is 1.
        _currIPIndex = (new System.Random()).Next() % _resolvedIps.AddressList.Length;
        _tryInd = 0;
    }

    public IPAddress[] AddressList
    {
        get { return _resolvedIps.AddressList; }
    }

    public IPAddress GetRandomIP()
    {
        return _resolvedIps.AddressList[_currIPIndex];
    }

    public string GetRandomIPURL()
    {
        return _resolvedIps.AddressList[_currIPIndex].ToString() + _pathAndQuery;
    }

    public bool MoveToNextIP()
    {
        // Wraps around; index 2 of 3 moves to 0.
        _currIPIndex = (_currIPIndex + 1) % _resolvedIps.AddressList.Length;
        ++_tryInd;
        return AllIPsTried;
    }

    public bool AllIPsTried
    {
        get
        {
            if (_resolvedIps == null || _resolvedIps.AddressList == null)
                return true;
            // With allowLoop set, this stays false for as long as any addresses exist.
            return _tryInd >= _resolvedIps.AddressList.Length && !_allowLoop;
        }
    }
}
