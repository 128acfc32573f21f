// Stand-in for the web product's Management folder config.js: only the lines that SettingsTool rewrites.
var Config = {
ApiUrl:"http://localhost:5000",
ResourceUrl:"http://localhost:5001",
HostUrl:"http://localhost:5000"
};
