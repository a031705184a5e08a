#!/usr/bin/env bash
# Signs in to the running app as user pagecheck (added the README's way if missing) and requests each
# page of pages.txt ("METHOD path [form data]"), failing on any answer of 400 or more: a Razor view that
# does not compile shows up only here.
set -e
cd "$(dirname "$0")"
PGPASSWORD=norbedex psql -q -h localhost -U norbedex -d norbedex -v name=pagecheck -v password=pagecheck -v type=admin <<'SQL'
INSERT INTO "users" ("UserName", "Password", "Type") SELECT :'name', :'password', :'type'
    WHERE NOT EXISTS (SELECT 1 FROM "users" WHERE "UserName" = :'name');
SQL
url=http://127.0.0.1:8080
jar=$(mktemp)
signed_in=$(curl -sL -o /dev/null -w '%{url_effective}' -c "$jar" -b "$jar" -d "UserName=pagecheck&Password=pagecheck" "$url/Home/SignIn")
[ "$signed_in" = "$url/Admin/Index" ] || { echo "sign-in failed: $signed_in"; exit 1; }
failed=0
while read -r method page data; do
    code=$(curl -s -o /dev/null -w '%{http_code}' -b "$jar" -X "$method" ${data:+-d "$data"} "$url/$page")
    echo "$code $method $page"
    [ "$code" -lt 400 ] || failed=1
done < pages.txt
exit $failed
