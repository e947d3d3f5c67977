/*
 * Lists what a drone accepts from powerups and hits: health, shield, weapon swaps, a shot
 * reflector, multi-shot mode, flip-flop and shockwave effects, and damage. It also exposes the
 * drone's Transform.
 */
using UnityEngine;

public interface IDrone
{
    void AddHealth(float value);
    void AddShield(float value);
    Weapon AddWeapon(Weapon weapon);
    void AddShotReflector(int maxDamage, ShotReflector shotReflectorPrefab);
    void SwitchToMultipleShotMode(int shotCountAtOnce, int shotCountMax);
    void SwitchToInitialWeapon();
    void FlipFlop(int activeTime);
    void ShockWaved(int howmanySeconds, Transform shockwaveEffect);
    void AddDamage(float damage);
    Transform GetTransform { get; }
}
