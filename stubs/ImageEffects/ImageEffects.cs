// Stand-ins for Unity's standard-asset image effects SSAOEffect and AntialiasingAsPostEffect:
// components that the options switch on and off; nothing is drawn.
using UnityEngine;

public class SSAOEffect : MonoBehaviour
{
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
}
