using UnityEngine;

/// <summary>
///  EffectManager가 매 프레임 진행시키는 이펙트
/// </summary>
public abstract class Effect : MonoBehaviour {

    public abstract void Tick();
}
