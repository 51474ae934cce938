// Stand-in for the FlockBox flocking plug-in (CloudFine.FlockBox): a box that spawns fish agents from
// the prefabs the scene gives it (the game's own Generate* methods) round the target they follow.
using System.Collections.Generic;
using UnityEngine;

namespace CloudFine.FlockBox
{
    // Prefabs: fishPrefab holds FishCell, PhysicsSteeringAgent, Rigidbody, a collider, a "tag" child and a
    // "FishSkin" child with one child per skin; fuluFishPrefab the same without "FishSkin"; xi1FishPrefab
    // PhysicsSteeringAgent, Rigidbody and a collider (a FishCell on it is swapped by Xi1_FishManager).
    public class FlockBox : MonoBehaviour
    {
        public GameObject fishPrefab, fuluFishPrefab, xi1FishPrefab;
        public Transform target;
        public float spawnRadius = 3;
        internal readonly List<PhysicsSteeringAgent> agents = new List<PhysicsSteeringAgent>();

        public List<Transform> GenerateFish(int count) => Spawn(fishPrefab, count);
        public List<Transform> GenerateFuluFish(int count) => Spawn(fuluFishPrefab, count);
        public List<Transform> GenerateFishXi1(int count) => Spawn(xi1FishPrefab, count);

        List<Transform> Spawn(GameObject prefab, int count)
        {
            var fish = new List<Transform>();
            for (int i = 0; i < count; i++)
            {
                GameObject one = Instantiate(prefab, transform);
                one.transform.position = target.position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * spawnRadius;
                PhysicsSteeringAgent agent = one.GetComponent<PhysicsSteeringAgent>();
                agent.box = this;
                agents.Add(agent);
                fish.Add(one.transform);
            }
            return fish;
        }
    }
}
