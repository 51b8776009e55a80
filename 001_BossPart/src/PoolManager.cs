/*
 * Keeps named pools of GameObjects supplied by callers and hands them out round-robin, with an
 * in-use flag for each slot. RegistObject must run for a name before Spawn, Despawn,
 * GetPooledObjList or ClearPooledData, since those index the dictionary directly. Spawn and
 * Despawn only flip flags and never activate or deactivate objects. Clearing or re-registering a
 * pool destroys its objects, and destroying the manager clears every pool.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;


public class PoolManager : BaseSingleton<PoolManager>
{
    Dictionary<string, Content> content_hash = new Dictionary<string, Content>();


    void OnDestroy()
    {
        // The keys are copied to a list first because ClearPooledData removes entries during the
        // loop.
        content_hash.Keys.ToList().ForEach(key =>
        {
            ClearPooledData(key);
        });
    }




    public void RegistObject(string pool_name, List<GameObject> obj_list)
    {
        Content content = new Content();
        content.obj_list = obj_list;
        content.is_use = new List<bool>();
        for (int i = 0; i < obj_list.Count; i++)
        {
            content.is_use.Add(false);
        }
        content.check_point = 0;

        if (content_hash.ContainsKey(pool_name))
        {
            Content old_content = content_hash[pool_name];
            old_content.obj_list.ForEach(obj =>
            {
                if (obj != null)
                {
                    obj.SetActive(true);
                    Destroy(obj);
                }
            });

            content_hash.Remove(pool_name);
        }
        content_hash.Add(pool_name, content);
    }


    public GameObject Spawn(string pool_name, bool rotate = false)
    {
        Content content = content_hash[pool_name];
        List<GameObject> obj_list = content.obj_list;

        GameObject target = null;
        // Scans at most one full lap starting at check_point. The cursor moves past every slot it
        // inspects, including the one taken. For example, with 3 objects, the cursor at 0 and slot
        // 0 free, slot 0 is taken and the cursor ends at 1.
        for (int i = 0; i < obj_list.Count && target == null; i++)
        {
            if (content.is_use[content.check_point] == false)
            {
                target = obj_list[content.check_point];
                content.is_use[content.check_point] = true;
            }
            content.check_point = (++content.check_point) % obj_list.Count;
        }

        if (target == null)
        {
            if (rotate)
            {
                // When every slot is busy, rotate reuses the object at the cursor without changing
                // its flag. After a full lap, the cursor is back where the scan began.
                target = obj_list[content.check_point];
            }
            else
            {
                DebugUtils.LogError("lack of objlist:" + pool_name);
            }
        }
        return target;
    }


    public void Despawn(string pool_name, GameObject go)
    {
        Content content = content_hash[pool_name];
        List<GameObject> obj_list = content.obj_list;

        for (int i = 0; i < obj_list.Count; i++)
        {
            // Only the first matching in-use slot is freed. An object that is not in the pool, or
            // is already free, is ignored.
            if (obj_list[i] == go && content.is_use[i] == true)
            {
                content.is_use[i] = false;
                break;
            }
        }
    }


    public List<GameObject> GetPooledObjList(string pool_name)
    {
        Content content = content_hash[pool_name];
        return content.obj_list;
    }


    public void ClearPooledData(string pool_name)
    {
        Content content = content_hash[pool_name];
        content.obj_list.ForEach(obj =>
        {
            if (obj != null)
            {
                obj.SetActive(true);
                Destroy(obj);
            }
        });

        content_hash.Remove(pool_name);
    }



    /// <summary>
    /// is_use runs parallel to obj_list by index, and check_point is where the next Spawn scan
    /// starts.
    /// </summary>
    class Content
    {
        public List<GameObject> obj_list;
        public List<bool> is_use;
        public int check_point;
    }
}
