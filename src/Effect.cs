/*
 * Each effect takes a pooled particle object by prefab name, puts it under Canvas/ef_container at
 * the given x and y with z forced to 0, and restarts its particle system.
 */
using UnityEngine;

// 特效：从对象池取出，放到 Canvas/ef_container 下播放
public class Effect {

	static GameObject createEf (string name, Vector3 pos) {
		GameObject go = ObjectPool.GetInstance().GetObj(name);
		go.transform.parent = GameObject.Find("Canvas/ef_container").transform;
		go.transform.position = new Vector3(pos.x, pos.y, 0);
		go.GetComponent<ParticleSystem>().Play();
		return go;
	}

	// 爆炸
	public static void createBomb_Ef (Vector3 pos) {
		createEf("ef_bomb", pos);
	}

	// 横竖扫过：flag 0 横向，1 纵向
	public static void createHSJL_Cross_Ef (Vector3 pos, int flag) {
		// flag 1 turns the cross 90 degrees about z, and flag 0 leaves it unturned.
		createEf("ef_cross", pos).transform.eulerAngles = new Vector3(0, 0, 90 * flag);
	}

	// 方块完成
	public static void createBoxSuccess_Ef (Vector3 pos) {
		createEf("ef_boxSuccess", pos);
	}
}
