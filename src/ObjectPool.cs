/*
 * A lazily created singleton that keeps one list of instances per prefab name. GetObj drops
 * destroyed entries, which compare equal to null. It reuses the first inactive object, or
 * instantiates a new one from Resources, and then activates it. An object becomes reusable only
 * once something deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

// 对象池：按名字保存 prefabs/effect/ 下的特效
public class ObjectPool {

	static ObjectPool s_instance;

	Dictionary<string, List<GameObject>> m_pool = new Dictionary<string, List<GameObject>>();

	public static ObjectPool GetInstance () {
		if(s_instance == null) {
			s_instance = new ObjectPool();
		}
		return s_instance;
	}

	// 取一个未激活的，没有就新建；返回时已激活
	public GameObject GetObj (string name) {
		if(!m_pool.ContainsKey(name)) {
			m_pool[name] = new List<GameObject>();
		}
		List<GameObject> list = m_pool[name];
		list.RemoveAll(o => o == null);   // 换场景时已被销毁的

		GameObject obj = list.Find(o => !o.activeSelf);
		if(obj == null) {
			obj = GameObject.Instantiate(Resources.Load("prefabs/effect/" + name) as GameObject);
			obj.name = name;
			list.Add(obj);
		}
		obj.SetActive(true);
		return obj;
	}
}
