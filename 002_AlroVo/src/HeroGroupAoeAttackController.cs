/*
 * Starts a group of child area attacks from Photon instantiation data and removes its own object
 * after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroGroupAoeAttackController : MonoBehaviour
{
    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private List<HeroAoeAttackController> _attacks;

    private void Start()
    {
        if (_photonView != null && _photonView.instantiationData != null)
        {
            // In this data the layer is at index 0, the damage at 1 and the bounty amount at 2.
            // The casts throw if the stored types differ.
            StartAttacks((float)_photonView.instantiationData[1], (string)_photonView.instantiationData[0], (int)_photonView.instantiationData[2]);
        }

        Destroy(gameObject, 2.0f);
    }

    private void StartAttacks(float damage, string enemyLayer, int bountyHunterAmount)
    {
        foreach (var attack in _attacks)
        {
            attack.SetupAndStart(damage, enemyLayer, bountyHunterAmount);
            // Each attack is moved to this object's parent, so the two-second Destroy of the group
            // does not take the children with it, and each keeps its own lifetime.
            attack.gameObject.transform.parent = transform.parent;
        }
    }
}
