/*
 * Checks PlayerManager.GetCameraList against the UniManage login: once logged in, it must return
 * exactly three cameras in this order, each flattened to code:name:type:status, and with no login
 * it returns an empty list.
 */
using System.Linq;
using Xunit;

namespace LanraBex.GG.PlayerControl.Tests
{
    public class CameraListTests
    {
        [Fact]
        public void GetCameraList_gives_the_logged_in_organisations_cameras_with_their_status()
        {
            Assert.True(UniManage.Login());
            try
            {
                var cameras = new PlayerManager().GetCameraList();
                Assert.Equal(new[] { "C0001:EastGate:1:1", "H0002:WestHall:2:1", "C0003:Yard:1:0" },
                    cameras.Select(c => c.CameraCode + ":" + c.CameraName + ":" + c.CameraType + ":" + c.CameraStatus));
            }
            finally
            {
                // Logging out in finally keeps the session from outlasting a failed assertion,
                // because the other test here expects no login at all.
                UniManage.LoginOut();
            }
        }

        [Fact]
        public void GetCameraList_is_empty_without_a_login()
        {
            Assert.Empty(new PlayerManager().GetCameraList());
        }
    }
}
