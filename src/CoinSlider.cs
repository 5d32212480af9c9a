/*
 * Spawns coins over time: every half second of game time it puts one coin prefab at each
 * configured transform, parents it under this object at unit scale, and gives its Rigidbody2D a
 * random gravity scale so the coins fall at varied speeds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinSlider : MonoBehaviour {

    public List<Transform> coinInstantiateTransforms;
    public GameObject coinPrefab;

    float nextTime = 0;
	private void Start ()
    {
		
	}

	private void Update ()
    {
        if(Time.time > nextTime)
        {
            InstantiateCoin();
            nextTime = Time.time + 0.5f;
        }
	}

    private void InstantiateCoin()
    {
        foreach (var coinInstantiateTransform in coinInstantiateTransforms)
        {
            GameObject go = Instantiate(coinPrefab, coinInstantiateTransform.position, Quaternion.identity);

            go.transform.SetParent(transform);
            go.transform.localScale = new Vector3(1, 1, 1);
            // Integer Random.Range excludes the upper bound, so the gravity scale is a whole
            // number from 20 to 79.
            go.GetComponent<Rigidbody2D>().gravityScale = Random.Range(20, 80);
        }

        
    }
}
