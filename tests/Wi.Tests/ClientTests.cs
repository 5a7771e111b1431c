using System.Collections.Generic;
using RalsaFen.Db.Client46;
using Xunit;

namespace Wi.Tests
{
    public class ClientTests
    {
        [Fact]
        public void Client_calls_reach_the_service_and_a_wrong_key_is_refused()
        {
            using var service = new StandIn();
            var login = new Client(null, service.Url).Login(new LoginRequest { email = "dev@ralsafen.example", password = "dev-password" });
            Assert.True(login.Success, login.Error);
            var client = new Client(StorageType.Service, login.Result, service.Url);

            // A form's checkbox "on" is stored as the text "true".
            var form = new List<KeyValuePair<string, string>> { new("name", "boot"), new("size", "42"), new("sale", "on") };
            var added = client.Add(new InsertRequest("shoes", form));
            Assert.True(added.Success, added.Error);
            Assert.True(client.Add(new InsertRequest("shoes", new { name = "clog", size = "40" })).Success);

            var found = client.Search(new SearchRequest("shoes", new { sale = "true" }, true));
            Assert.Equal("boot", (string)Assert.Single(found.Results).name);

            var update = new UpdateRequest("shoes", Newtonsoft.Json.Linq.JObject.FromObject(new { _id = added.Result, size = "43" }));
            Assert.True(client.Update(update).Success);
            var byId = client.GetById(new SearchRequest("shoes", new { _id = added.Result }, true));
            Assert.Equal("43", (string)Assert.Single(byId.Results).size);

            Assert.Equal(2, (int)client.Count(new SearchRequest("shoes", null, true)).Results[0]);
            Assert.Equal("1", client.Delete(new SearchRequest("shoes", new { name = "clog" }, true)).Result);
            Assert.Equal(1, (int)client.Count(new SearchRequest("shoes", null, true)).Results[0]);

            var refused = new Client(StorageType.Service, "wrong-key", service.Url).Search(new SearchRequest("shoes", null, true));
            Assert.False(refused.Success);
            Assert.Equal("Invalid secret key.", refused.Error);
            Assert.False(new Client(null, service.Url).Login(new LoginRequest { email = "dev@ralsafen.example", password = "nope" }).Success);

            // With no service on the port each way of calling answers Success false with the error.
            var gone = new Client(StorageType.Service, login.Result, "http://127.0.0.1:" + Paths.FreePort());
            Assert.NotNull(gone.Add(new InsertRequest("shoes", new { name = "boot" })).Error);
            Assert.NotNull(gone.Search(new SearchRequest("shoes", null, true)).Error);
            Assert.NotNull(gone.Login(new LoginRequest { email = "dev@ralsafen.example", password = "dev-password" }).Error);
            Assert.NotNull(gone.SearchCall(RestSharp.Method.PUT, "Ho/Logs", new SearchRequest("shoes", null)).Error);
        }
    }
}
