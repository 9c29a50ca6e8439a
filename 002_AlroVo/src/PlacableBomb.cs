/*
 * A placed bomb that plays a sound, waits until the tower has started and then its cooldown,
 * spawns an explosion carrying its layer and damage, and dies through the base class. With the
 * premium talent it then network-instantiates a TurtleBomb on the same tile. Update is empty so
 * base per-frame logic does not run, and a stun only tints the sprite blue and stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlacableBomb : BaseTowerController
{

	[SerializeField]
	private GameObject ExplosionPrefab;
    [SerializeField]
    private AudioClip PlacedSound;
	
	public override void Start()
	{
		base.Start();

        StartCoroutine(WaitUntilExplode());
		
	}

    IEnumerator WaitUntilExplode()
    {
        AudioController.Instance.PlayAudioEffect(PlacedSound);

        // Checks once per frame until the tower is started; the cooldown only begins after that.
        while (!_isStarted)
        {
            yield return null;
        }


        yield return new WaitForSeconds(_coolDown);

        StartCoroutine(Explode());

        yield break;
    }

    IEnumerator Explode()
    {
        GameObject explosion = (GameObject)Instantiate(ExplosionPrefab, transform.position, Quaternion.identity);
        ExplosionController explosionController = explosion.GetComponent<ExplosionController>();
        explosionController.EnemyLayer = _enemyLayer;
        // The explosion gets the layer and damage before the bomb dies.
        explosionController.Damage = _amountOfDamage;
        
        base.Die();

        if(_premiumTalentEnabled)
        {
            Surprise_ExclaimationPoint();
        }

        yield return null;
    }
	
	public override void Update() {}

	public override bool Stun(GameObject stunner, float stunTime)
    {
		if (_sprite != null)
        {
			_sprite.color = new Color(0,0,1,1);
			_sprite.Stop();
		}
		
		//A tower can be stunned multiple times without stopping prior effects, which leaves the tower permanently stunned
		if (stunTime > _stunTimer)
        {
			_stunTimer = stunTime;
		}
		
		// The expiry coroutine is started only for the first stun. Later stuns only raise the
		// timer when they are longer.
		if (!_isStunned)
        {
			StartCoroutine(ExpireStun());
		}
		
		_isStunned = true;
		
		return true;
	}
	
	public override void UnStun()
    {
		_isStunned = false;
		
		if (_sprite != null)
        {
			_sprite.color = new Color(1,1,1,1);
			_sprite.Play();
		}
	}
	
	private void Surprise_ExclaimationPoint()
    {
       // In multiplayer, player 1 skips Player2 tiles and player 2 skips Player1 tiles, so the
       // client whose number does not match the tile does not spawn it.
       if(FortressGameManager.Instance.CurrentGameType ==  SkyVuEngine.Core.Enums.GameType.Multiplayer)
       {
            if(FortressGameManager.Instance.MyNumber == 1 && _tile.name.Contains("Player2"))
                return;
            if(FortressGameManager.Instance.MyNumber == 2 && _tile.name.Contains("Player1"))
                return;
       }
        
        GameObject go = Resources.Load("TurtleBomb") as GameObject;
        
        Tower tower;
        TowerInfo.Instance.GetTower(TowerName.TurtleBomb.ToString(), out tower);
        
        // The data holds a name built from the prefab name, time and tile, then the tile name, the
        // enemy layer, network time plus 0.5, a zeroed array of five ints, and false. The layer is
        // EnemyLeft unless the mode is multiplayer and the tile is not Player1.
        object[] data = new object[] { (go.name + Time.time + "(" +_tile.name+ ")"), 
            _tile.name, 
            FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer || _tile.name.Contains("Player1") ? "EnemyLeft" : "EnemyRight", 
            PhotonNetwork.time + 0.5,
            new int[5] , 
            false
         };
        var temp = this.transform.position;
        // Player 2 tiles rotate the spawn 180 degrees around y, and z is taken from the prefab.
        float rot = _tile.name.Contains("Player2") ? 180 : 0;
        PhotonNetwork.Instantiate(go.name,new Vector3(temp.x,temp.y,go.transform.position.z),Quaternion.Euler(0,rot,0),0, data);

    }

}
