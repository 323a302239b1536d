// A plain in-memory stand-in for Acumatica ERP's contract-based REST API (the ERP can't be had
// here): login and logout with a session cookie, sales orders, production orders, their release
// and files on sales orders. Listens where --urls says, 127.0.0.1:5080 by default.
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

var sessions = new HashSet<string>();
var store = new Dictionary<string, JArray> { ["SalesOrder"] = new JArray(), ["ProductionOrder"] = new JArray() };
var salesOrders = store["SalesOrder"];
var productionOrders = store["ProductionOrder"];

JObject Find(JArray list, string field, string value) =>
    list.Children<JObject>().FirstOrDefault(x => (string)x.SelectToken(field + ".value") == value);

async Task<JObject> Body(HttpRequest request) =>
    JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());

IResult Json(JToken token) => Results.Text(token.ToString(), "application/json");

IResult Refuse(int status, string message) => Results.Json(new { message }, statusCode: status);

// One printed line per call; calls other than login need a session
app.Use(async (context, next) =>
{
    if (context.Request.Path != "/entity/auth/login" && !sessions.Contains(context.Request.Cookies["ASP.NET_SessionId"] ?? ""))
        context.Response.StatusCode = 401;
    else
        await next(context);
    Console.WriteLine($"{context.Request.Method} {context.Request.Path} {context.Response.StatusCode}");
});

// Any name, password and tenant are accepted, as the body is never read; Acumatica ERP checks the
// credentials and refuses wrong ones.
app.MapPost("/entity/auth/login", (HttpContext context) =>
{
    var session = Guid.NewGuid().ToString();
    sessions.Add(session);
    context.Response.Cookies.Append("ASP.NET_SessionId", session);
    return Results.NoContent();
});

app.MapPost("/entity/auth/logout", (HttpContext context) =>
{
    sessions.Remove(context.Request.Cookies["ASP.NET_SessionId"]);
    return Results.NoContent();
});

app.MapPut("/entity/Default/20.200.001/SalesOrder", async (HttpRequest request) =>
{
    var body = await Body(request);
    var nbr = (string)body.SelectToken("OrderNbr.value");
    if (nbr == null)
    {
        body["OrderNbr"] = new JObject { ["value"] = $"SO{salesOrders.Count + 1:D6}" };
        body["id"] = Guid.NewGuid().ToString();
        salesOrders.Add(body);
        return Json(body);
    }

    var order = Find(salesOrders, "OrderNbr", nbr);
    if (order == null)
        return Refuse(404, $"Sales order {nbr} was not found.");

    // Lines are matched by LineNbr, new ones are added
    var details = (JArray)(order["Details"] ??= new JArray());
    foreach (JObject detail in body["Details"] ?? new JArray())
    {
        var line = Find(details, "LineNbr", (string)detail.SelectToken("LineNbr.value"));
        if (line == null)
            details.Add(detail);
        else
            line.Merge(detail);
    }
    body.Remove("Details");
    order.Merge(body);
    return Json(order);
});

app.MapPut("/entity/MANUFACTURING/21.200.001/ProductionOrder", async (HttpRequest request) =>
{
    var body = await Body(request);
    var order = Find(salesOrders, "OrderNbr", (string)body.SelectToken("SOOrderNbr.value"));
    var line = order == null ? null : Find((JArray)order["Details"], "LineNbr", (string)body.SelectToken("SOLineNbr.value"));
    if (line?.SelectToken("custom.Transactions.AMProdCreate.value")?.Value<bool>() != true)
        return Refuse(422, "The sales order line is not marked for production.");

    body["ProductionNbr"] = new JObject { ["value"] = $"AM{productionOrders.Count + 1:D6}" };
    body["Status"] = new JObject { ["value"] = "Planned" };
    body["id"] = Guid.NewGuid().ToString();
    productionOrders.Add(body);
    return Json(body);
});

app.MapPost("/entity/MANUFACTURING/21.200.001/ProductionOrder/ReleaseOrder", async (HttpRequest request) =>
{
    var body = await Body(request);
    var order = Find(productionOrders, "ProductionNbr", (string)body.SelectToken("entity.ProductionNbr.value"));
    if (order == null)
        return Refuse(404, "Production order was not found.");

    order["Status"] = new JObject { ["value"] = "Released" };
    return Results.NoContent();
});

app.MapPut("/entity/Default/20.200.001/SalesOrder/{type}/{nbr}/files/{fileName}", async (HttpRequest request, string nbr, string fileName) =>
{
    var order = Find(salesOrders, "OrderNbr", nbr);
    if (order == null)
        return Refuse(404, $"Sales order {nbr} was not found.");

    var content = new MemoryStream();
    await request.Body.CopyToAsync(content);
    var files = (JArray)(order["files"] ??= new JArray());
    files.Add(new JObject { ["name"] = fileName, ["content"] = content.ToArray() });
    return Results.NoContent();
});

// What is stored, so that a run can be checked
app.MapGet("/entity/{endpoint}/{version}/{entity}", (string entity) =>
    store.TryGetValue(entity, out var list) ? Json(list) : Results.NotFound());

app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:5080");
