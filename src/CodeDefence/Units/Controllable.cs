/*
 * Declares an interface whose implementers expose a readable and writable Active flag.
 */
using UnityEngine;

namespace CodeDefence.Units
{
    public interface Controllable
    {
        bool Active { get; set; }
    }
}
