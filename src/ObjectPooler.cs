/*
 * Keeps a list of instantiated copies for each prefab name, held inactive under this object, and
 * reuses them on demand. Awake publishes the component as the static Instance, and Start fills
 * pooledObjs from objsData, so activation calls need Start to have run first. A request takes the
 * first inactive copy. If none is free, it creates one more when that prefab's entry allows
 * growth, and otherwise does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler Instance;

    public ObjData[] objsData;

    [HideInInspector]
    public Dictionary<string, List<GameObject>> pooledObjs;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        InitPoolObjects();
    }

    private void InitPoolObjects()
    {
        pooledObjs = new Dictionary<string, List<GameObject>>();
        foreach (ObjData data in objsData)
        {
            AddPoolObjects(data.obj, data.amount);
        }
    }

    private ObjData GetObjDataByObjectName(string name)
    {
        foreach (ObjData data in objsData)
        {
            if (data.obj.name == name)
            {
                return data;
            }
        }
        // Reached when no entry matches; its willGrow is false, so the pool does not grow.
        return default(ObjData);
    }

    private GameObject AddPoolObject(GameObject obj)
    {
        GameObject instance = Instantiate(obj);
        instance.SetActive(false);
        instance.transform.SetParent(transform);
        // Several objsData entries with the same prefab name share one list.
        if (!pooledObjs.ContainsKey(obj.name))
        {
            pooledObjs.Add(obj.name, new List<GameObject>());
        }
        pooledObjs[obj.name].Add(instance);
        return instance;
    }

    private GameObject[] AddPoolObjects(GameObject obj, int amount)
    {
        GameObject[] instances = new GameObject[amount];
        for (int i = 0; i < amount; i++)
        {
            instances[i] = AddPoolObject(obj);
        }
        return instances;
    }

    private GameObject GetPooledObjectByName(string name)
    {
        if (!pooledObjs.ContainsKey(name))
        {
            return null;
        }
        List<GameObject> pool = pooledObjs[name];
        foreach (GameObject pooled in pool)
        {
            // A copy counts as free while inactive, and activating it is what marks it taken.
            if (!pooled.activeInHierarchy)
            {
                return pooled;
            }
        }
        ObjData data = GetObjDataByObjectName(name);
        if (data.willGrow)
        {
            return AddPoolObject(data.obj);
        }
        return null;
    }

    public void ActivateObjectByNameAtPosition(string name, Vector3 pos)
    {
        GameObject pooled = GetPooledObjectByName(name);
        if (pooled == null)
        {
            return;
        }
        // Positioned while still inactive, so it becomes active already at pos.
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
