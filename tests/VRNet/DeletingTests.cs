/*
 * Alice spawns two boxes; bob then runs DestroyMe on the first and alice on the second, and each
 * time the test waits until that box is gone in both programs.
 */
using Xunit;

namespace Tests.VRNet
{
    public class DeletingTests : VRNetTest
    {
        [Fact]
        public void DestroyMeDestroysTheObjectInEveryProgramThroughItsOwnerWhenItIsNotMine()
        {
            int first = Ask<int>(alice, nameof(SpawnBox), 0f, 1f, 1f);
            int second = Ask<int>(alice, nameof(SpawnBox), 0f, 1f, 2f);
            // Bob must see the boxes before he can delete one.
            Until(() => Ask<bool>(bob, nameof(Exists), second), "the boxes at bob");

            Ask<object>(bob, nameof(DestroyMe), first);
            Until(() => !Ask<bool>(alice, nameof(Exists), first) && !Ask<bool>(bob, nameof(Exists), first), "alice's box to go when bob deletes it");
            Ask<object>(alice, nameof(DestroyMe), second);
            Until(() => !Ask<bool>(alice, nameof(Exists), second) && !Ask<bool>(bob, nameof(Exists), second), "alice's box to go when she deletes it");
        }
    }
}
