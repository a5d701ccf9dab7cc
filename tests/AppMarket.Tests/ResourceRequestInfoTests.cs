/*
 * Checks how a resource request drops ids it already shows and keeps its first page in isolated
 * storage. Callback queues each completed reply so the test thread can wait up to 5 s for it, and
 * Request builds a request with caching on and an empty set of shown ids. A test calls
 * StartRequest and then hands a reply straight to OnRequestCompleted instead of asking a server.
 */
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using AppMarket;
using Xunit;

namespace AppMarket.Tests
{
    [Collection("isolated storage")]
    public class ResourceRequestInfoTests
    {
        class Callback : IRequestResourceCallback
        {
            public readonly BlockingCollection<ResourceResponse> Replies = new BlockingCollection<ResourceResponse>();
            public void OnRequestError(ulong nRequestID) { }
            public void OnRequestCompleted(ulong nRequestID, ResourceResponse resResponse) { Replies.Add(resResponse); }
        }

        static ResourceRequestInfo Request(Callback cb, int index)
        {
            return new ResourceRequestInfo
            {
                strVersion = "1.0", nOptType = 1, nType = 2, nFree = 0, nIndex = index, nCount = 20,
                strSearch = "", strSystem = "7.1", nApp = 1, Callback = cb, uRequestID = 1, bCache = true,
                setExistsID = new Dictionary<ulong, bool>()
            };
        }

        static ResourceInfo App(ulong id, string name) { return new ResourceInfo { id = id, name = name }; }

        [Fact]
        public void FirstPageIsCachedLengthPrefixedAndServedBeforeTheServerAnswers()
        {
            IsolatedStore.UseFresh();
            var first = new Callback();
            ResourceRequestInfo info = Request(first, 0);
            // Id 7 is marked as shown, so of the reply's ids 7 and 8 only 8 reaches the callback.
            info.setExistsID[7] = true;
            info.StartRequest();
            info.OnRequestCompleted("", new ResourceResponse { index = 0, update = "u1", resourceinfo = new[] { App(7, "shown"), App(8, "new") } });
            ResourceResponse reply;
            Assert.True(first.Replies.TryTake(out reply, 5000));
            Assert.Equal(new ulong[] { 8 }, reply.resourceinfo.Select(r => r.id));

            // the cache file: a 4-byte length, then that many bytes of JSON
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            using (var f = iso.OpenFile("1.0_1_2_0__7.1_0_0_1_0", FileMode.Open))
            {
                byte[] head = new byte[4];
                f.Read(head, 0, 4);
                Assert.Equal(f.Length - 4, BitConverter.ToInt32(head, 0));
            }

            var second = new Callback();
            // A new request with the same filters and no shown ids is answered from the cache file
            // without any OnRequestCompleted call. It still lacks app 7, so the cache holds the
            // filtered list along with the update text.
            Request(second, 0).StartRequest();
            Assert.True(second.Replies.TryTake(out reply, 5000));
            Assert.Equal("u1", reply.update);
            Assert.Equal(new[] { "new" }, reply.resourceinfo.Select(r => r.name));
        }

        [Fact]
        public void LaterPagesAndEmptyRepliesAreNotCached()
        {
            IsolatedStore.UseFresh();
            var cb = new Callback();
            ResourceRequestInfo info = Request(cb, 1);
            info.StartRequest();
            info.OnRequestCompleted("", new ResourceResponse { index = 1, resourceinfo = new[] { App(1, "a") } });
            // Neither a page at index 1 nor an empty first page may create the cache file.
            info.OnRequestCompleted("", new ResourceResponse { index = 0, resourceinfo = new ResourceInfo[0] });
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.False(iso.FileExists("1.0_1_2_0__7.1_0_0_1_0"));
        }

        [Fact]
        public void AllDuplicatesStillLeaveTheFirstEntry()
        {
            IsolatedStore.UseFresh();
            var cb = new Callback();
            ResourceRequestInfo info = Request(cb, 2);
            // Caching is off, so this test writes no cache file.
            info.bCache = false;
            info.setExistsID[1] = true;
            info.setExistsID[2] = true;
            info.StartRequest();
            // Both ids are already shown, yet the reply keeps the first entry, id 1, instead of
            // arriving empty.
            info.OnRequestCompleted("", new ResourceResponse { index = 2, resourceinfo = new[] { App(1, "a"), App(2, "b") } });
            ResourceResponse reply = cb.Replies.Take();
            Assert.Equal(new ulong[] { 1 }, reply.resourceinfo.Select(r => r.id));
        }
    }
}
