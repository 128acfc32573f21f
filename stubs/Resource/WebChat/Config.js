// Stand-in for the web product's Resource folder WebChat\Config.js: only the lines that SettingsTool rewrites.
var Config = {
HostUrl:"http://localhost:5000",
ResourceUrl:"http://localhost:5001"
};
