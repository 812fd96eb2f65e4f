// Stand-in for ScriptHookVDotNet v3 (GTA V): GTA.Model, a model's hash, and the ped relationship group.
namespace GTA
{
    /// <summary>
    /// Value types that each hold one value; Model converts to and from the hash enums and compares
    /// by its hash.
    /// </summary>
    public struct Model
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        // A model by its name: the game's hash of the name.
        public Model(string name) : this(Native.Function.Joaat(name))
        {
        }

        public int Hash { get; }

        public static implicit operator Model(PedHash hash) => new Model((int)hash);
        public static implicit operator Model(VehicleHash hash) => new Model((int)hash);
        public static implicit operator int(Model model) => model.Hash;
        public static explicit operator PedHash(Model model) => (PedHash)model.Hash;
        public static explicit operator VehicleHash(Model model) => (VehicleHash)model.Hash;

        public static bool operator ==(Model a, Model b) => a.Hash == b.Hash;
        public static bool operator !=(Model a, Model b) => a.Hash != b.Hash;

        public override bool Equals(object obj) => obj is Model other && other.Hash == Hash;
        public override int GetHashCode() => Hash;
    }

    public struct RelationshipGroup
    {
        public RelationshipGroup(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }
    }

    public struct RaycastResult
    {
        internal RaycastResult(bool didHit)
        {
            DidHit = didHit;
        }

        public bool DidHit { get; }
    }
}
