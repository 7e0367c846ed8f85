using Xunit;

namespace Tests.VRNet
{
    public class DeletingTests : VRNetTest
    {
        [Fact]
        public void DestroyMeDestroysTheObjectInEveryProgramThroughItsOwnerWhenItIsNotMine()
        {
            int first = ann.Call<int>(M(nameof(SpawnBox)), 0f, 1f, 1f);
            int second = ann.Call<int>(M(nameof(SpawnBox)), 0f, 1f, 2f);
            Until(() => bob.Call<bool>(M(nameof(Exists)), second), "the boxes at bob");

            bob.Call(M(nameof(DestroyMe)), first);
            Until(() => !ann.Call<bool>(M(nameof(Exists)), first) && !bob.Call<bool>(M(nameof(Exists)), first), "ann's box to go when bob deletes it");
            ann.Call(M(nameof(DestroyMe)), second);
            Until(() => !ann.Call<bool>(M(nameof(Exists)), second) && !bob.Call<bool>(M(nameof(Exists)), second), "ann's box to go when she deletes it");
        }
    }
}
