/*
 * Uploads files to an S3 bucket using Cognito identity-pool credentials in us-east-1. The
 * constructor creates and caches the credentials. Send first probes TLS support with a test HTTPS
 * request, then opens one S3 client and uploads each file in turn. Failures are collected in
 * myErrorCount and myLastError instead of being thrown.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Net;
using Amazon;
using Amazon.Runtime;
using System.IO;
using Amazon.CognitoIdentity;
using System.Collections.Generic;

namespace openglex
{
    class Report
    {
        public int myErrorCount;
        public string myLastError;
        private CognitoAWSCredentials myCredentials;
        /// <summary>
        /// Creates the credentials once and returns the cached object on later calls.
        /// </summary>
        private CognitoAWSCredentials GetCredentials()
        {
            if (myCredentials != null)
                return myCredentials;
            myCredentials = new CognitoAWSCredentials("YOUR_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1);
            return myCredentials;
        }
        /// <summary>
        /// Builds a new client on each read from the cached credentials; the caller owns it and
        /// must dispose it, as Send does with using.
        /// </summary>
        public IAmazonS3 S3Client
        {
            get
            {
                return new AmazonS3Client(myCredentials, RegionEndpoint.USEast1);
            }
        }
        private string myBucketName = "GLVIEW";
        public Report()
        {
            myCredentials = GetCredentials();
        }
        /// <summary>
        /// Tries TLS 1.2, then 1.1, then 1.0, and stops at the first request that succeeds. This
        /// changes the process-wide ServicePointManager.SecurityProtocol and leaves it at the last
        /// protocol tried. Returns true when 1.1 or higher succeeded; if every attempt fails, max
        /// stays at 1.0 and the result is false.
        /// </summary>
        private bool IsTlsSupported
        {
            get
            {
                SecurityProtocolType[] protocols = new SecurityProtocolType[]
                {
                    SecurityProtocolType.Tls12,
                    SecurityProtocolType.Tls11,
                    SecurityProtocolType.Tls
                };
                SecurityProtocolType max = SecurityProtocolType.Tls;

                foreach (SecurityProtocolType protocol in protocols)
                {
                    try
                    {
                        ServicePointManager.SecurityProtocol = protocol;
                        HttpWebResponse response = (HttpWebResponse)HttpWebRequest.Create("https://www.amazon.com").GetResponse();
                        max = protocol;
                        Console.WriteLine("TLS version in use: " + protocol.ToString());
                        response.Close();
                        break;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("TLS version " + protocol.ToString() + " not supported: " + ex.Message);
                        continue;
                    }
                }
                return (int)max >= (int)SecurityProtocolType.Tls11;
            }
        }
        /// <summary>
        /// Only the file name becomes the key, so "a/x.log" and "b/x.log" both map to the key
        /// "x.log".
        /// </summary>
        private string CreateKey(string path)
        {
            return Path.GetFileName(path);
        }
        public bool Send(List<string> sources)
        {
            // NOTE: Amazon now requires Tls1.2 (https://aws.amazon.com/blogs/security/tls-1-2-required-for-aws-endpoints/)
            //       the shown code made that .NET WebRequest fails (Tls1.0 was used)
            if (!IsTlsSupported)
            {
                myLastError = "Tls1.2 is required";
                return false;
            }


            // Error state is reset on each call, so counts and messages reflect only this batch;
            // an empty list returns true.
            myLastError = "";
            myErrorCount = 0;

            using (IAmazonS3 client = S3Client)
            {
                foreach (string source in sources)
                {
                    try
                    {

                        PutObjectRequest request = new PutObjectRequest
                        {
                            BucketName = myBucketName,
                            FilePath = source,
                            Key = CreateKey(source)
                        };
                        client.PutObject(request);
                    }
                    catch (Amazon.S3.AmazonS3Exception s3Exception)
                    {
                        myErrorCount += 1;
                        // Access-key and security errors still count as failures but add no
                        // message, so Send can return false with an empty myLastError.
                        if (s3Exception.ErrorCode != null &&
                            (s3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                            s3Exception.ErrorCode.Equals("InvalidSecurity")))
                        {
                        }
                        else
                        {
                            if (myLastError.Length > 0) myLastError += "\n";
                            myLastError += s3Exception.Message;
                        }
                    }
                    catch (Exception e)
                    {
                        myErrorCount += 1;
                        if (myLastError.Length > 0) myLastError += "\n";
                        myLastError += e.Message;
                    }
                }
            }
            return myErrorCount == 0;
        }
    }
}
