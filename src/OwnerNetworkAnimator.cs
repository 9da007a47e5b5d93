/*
 * Returning false makes animation changes owner-driven instead of server-driven.
 */
using Unity.Netcode.Components;
using Unity.Netcode;
using UnityEngine;

public class OwnerNetworkAnimator : NetworkAnimator
{
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
