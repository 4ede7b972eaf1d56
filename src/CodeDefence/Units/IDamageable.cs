/*
 * Weapon finds implementers through GetComponent and calls TakeDamage, always passing
 * isResidualDamage as false.
 */
using CodeDefence.Gameplay;

namespace CodeDefence.Units
{
    public interface IDamageable
    {
        void TakeDamage(float damageAmount, GameManager.AttackTypes attackType, bool isResidualDamage);
    }
}
