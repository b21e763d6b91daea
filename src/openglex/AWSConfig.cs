/*
 * Holds two compile-time constants: an identity pool id and a bucket name.
 */
namespace openglex
{
    public class AWSConfig
    {
        public const string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";
        public const string BucketName = "GLVIEW";
    }
}
