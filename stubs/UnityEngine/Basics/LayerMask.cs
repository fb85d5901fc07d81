// Stand-in for UnityEngine.LayerMask: layer numbers by name, from a table the start fills.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[2] = "Ignore Raycast";
            names[5] = "UI";
        }

        // Host hook: names a layer (0..31), as the project's tag manager does.
        public static void SetLayerName(int layer, string name)
        {
            names[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
