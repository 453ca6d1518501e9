using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler Instance;

    public ObjectPooler.ObjData[] objsData;

    [HideInInspector]
    public Dictionary<string, List<GameObject>> pooledObjs;

    private void Awake()
    {
        // Set in Awake, but pools are built only in Start, so requests made before this Start find
        // no pools.
        ObjectPooler.Instance = this;
    }

    private void Start()
    {
        this.InitPoolObjects();
    }

    private void InitPoolObjects()
    {
        this.pooledObjs = new Dictionary<string, List<GameObject>>();
        foreach (ObjectPooler.ObjData data in this.objsData)
        {
            this.AddPoolObjects(data.obj, data.amount);
        }
    }

    private ObjectPooler.ObjData GetObjDataByObjectName(string name)
    {
        foreach (ObjectPooler.ObjData data in this.objsData)
        {
            // Pools are keyed by prefab name; entries sharing a name share one list, and the first
            // entry's willGrow applies.
            if (data.obj.name == name)
            {
                return data;
            }
        }
        return default(ObjectPooler.ObjData);
    }

    private GameObject AddPoolObject(GameObject obj)
    {
        GameObject instance = Instantiate(obj);
        // An inactive copy counts as free, so copies return to the pool by being deactivated.
        instance.SetActive(false);
        instance.transform.SetParent(base.transform);
        if (!this.pooledObjs.ContainsKey(obj.name))
        {
            this.pooledObjs.Add(obj.name, new List<GameObject>());
        }
        this.pooledObjs[obj.name].Add(instance);
        return instance;
    }

    private GameObject[] AddPoolObjects(GameObject obj, int amount)
    {
        GameObject[] instances = new GameObject[amount];
        for (int i = 0; i < amount; i++)
        {
            instances[i] = this.AddPoolObject(obj);
        }
        return instances;
    }

    private GameObject GetPooledObjectByName(string name)
    {
        if (!this.pooledObjs.ContainsKey(name))
        {
            return null;
        }
        List<GameObject> pool = this.pooledObjs[name];
        foreach (GameObject pooled in pool)
        {
            if (!pooled.activeInHierarchy)
            {
                return pooled;
            }
        }
        ObjectPooler.ObjData data = this.GetObjDataByObjectName(name);
        if (data.willGrow)
        {
            // Grows by one copy per request; it stays inactive until the caller activates it.
            return this.AddPoolObject(data.obj);
        }
        return null;
    }

    public void ActivateObjectByNameAtPosition(string name, Vector3 pos)
    {
        GameObject pooled = this.GetPooledObjectByName(name);
        // Null when the name has no pool, or every copy is in use and growth is off; the request
        // is dropped.
        if (pooled == null)
        {
            return;
        }
        pooled.transform.position = pos;
        pooled.SetActive(true);
    }

    [Serializable]
    public struct ObjData
    {
        public GameObject obj;

        public int amount;

        public bool willGrow;
    }
}
