using UnityEngine;

namespace Assets.Scripts.Materialization
{
    /// <summary>
    /// Passes ParameterOffset on to the material of this object's renderer, where the
    /// materialization shader reads it.
    /// </summary>
    public class ShaderParameterSetter : MonoBehaviour
    {
        [SerializeField] private string parameterName = "_ParameterOffset";
        [SerializeField] private Vector3 parameterOffset;

        public Vector3 ParameterOffset
        {
            get { return parameterOffset; }
            set
            {
                parameterOffset = value;
                GetComponent<Renderer>().material.SetVector(parameterName, parameterOffset);
            }
        }
    }
}
