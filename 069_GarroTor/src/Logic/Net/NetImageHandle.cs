/*
 * Pairs an image id with the imaging object that can release it. Detach hands the id over and
 * zeroes Handle, so a later Dispose releases nothing, and ToProcessor moves the id into a new
 * processor the same way. Dispose zeroes Handle before releasing a nonzero id through the owner,
 * so repeated calls do nothing.
 */
using System.Reflection;
using GdPicture10;
using log4net;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.Net {
    public class NetImageHandle : IImageHandle
    {
        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodInfo.GetCurrentMethod().DeclaringType);
        public int Handle { get; private set; }
        private GdPictureImaging _owner;

        public NetImageHandle(GdPictureImaging owner, int handle)
        {
            log.Info("start");
            Handle = handle;
            _owner = owner;
            log.Info("end");
        }

        public int Detach()
        {
            int rc = Handle;
            Handle = 0;
            return rc;
        }

        public IImageProcessing ToProcessor()
        {
            return new NetImageProcessor(Detach());
        }

        public void Dispose()
        {
            log.Info("start");
            if (Handle != 0)
            {
                log.Info("Handle != 0");
                var handle = Handle;
                Handle = 0;

                if (_owner != null)
                {
                    log.Info("_imaging != null");
                    _owner.ReleaseGdPictureImage(handle);
                }
                log.Info("_imaging.CloseImage");
            }
            log.Info("end");
        }
    }
}
