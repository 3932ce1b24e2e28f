/*
 * Builds a pool of 30 inactive coins at Start. SpawnCoins activates the next ones in turn and
 * sends each from the given position to a random point on a ring around it.
 */
using UnityEngine;

public class CoinSpawner : MonoBehaviour 
{
	public static CoinSpawner instance;

	public GameObject coin;

	GameObject[] coins;
	int coinIndex = 0;

	float range = 9.0f;
	float minRange = 2.0f;
	float yOffset = 1.5f;

	int numPooledCoins = 30;
	 
	
	// Use this for initialization
	void Start () 
	{
		instance = this;
		GameObject _coinPool = new GameObject();
		_coinPool.name = "Coin_Pool";
		coins = new GameObject[numPooledCoins];
		for (int i = 0; i < numPooledCoins; ++i)
		{
			coins[i] = (GameObject)Instantiate(coin, Vector3.zero, Quaternion.identity);
			coins[i].gameObject.transform.parent = _coinPool.transform;
			coins[i].SetActive(false);
		}
	}

	public void SpawnCoins(Vector3 _pos, int amount)
	{
		Vector3 _spawnPos = _pos;
		_spawnPos.z *= 0.5f;
		float offset = Random.Range(0.0f, 1.0f);
		for (int i = 0; i < amount; ++i)
		{
			float _offset = Random.Range(0.0f, 1.0f);
			// Coin i gets slice i of a full circle, shifted by a random amount of up to one slice
			// either way; with amount 4, the base angles are 0, 90, 180 and 270 degrees.
			float _angle = Mathf.PI * 2 * (offset - _offset + i) / (amount );
			// The ring radius is random, between 2 and 9 units from the centre.
			float _range = Random.Range(minRange, range);
			Vector3 _target = new Vector3 (_spawnPos.x + Mathf.Sin(_angle) * _range,
										   _spawnPos.y + yOffset,
										   _spawnPos.z + Mathf.Cos(_angle) * _range);

			coins[coinIndex].SetActive(true);
			coins[coinIndex].GetComponent<Pickup>().Spawn(_pos, _target);
			// The index wraps around the pool, so spawning more than 30 coins in quick succession
			// reuses the oldest ones, even if they are still in flight.
			coinIndex = (coinIndex+1) % numPooledCoins;
		}
	}
}
