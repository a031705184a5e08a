#!/usr/bin/env bash
# Signs in to the running app as user pagecheck (added the README's way if missing) and requests each
# page of pages.txt ("METHOD path [form data]", where {item}, {sale} and {category} stand for the
# newest row's Id and {token} for the anti-forgery token of the AddNewCategory page), failing on any
# answer of 400 or more: a Razor view that does not compile shows up only here.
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
last() { PGPASSWORD=norbedex psql -qtA -h localhost -U norbedex -d norbedex -c "SELECT max(\"Id\") FROM \"$1\""; }
token=$(curl -s -c "$jar" -b "$jar" "$url/Admin/AddNewCategory" | sed -n 's/.*name="__RequestVerificationToken" type="hidden" value="\([^"]*\)".*/\1/p' | head -n 1)
while read -r line; do
    set -- $(echo "$line" | sed "s/{item}/$(last items)/g; s/{sale}/$(last Sales)/g; s/{category}/$(last Categories)/g; s/{token}/$token/g")
    code=$(curl -s -o /dev/null -w '%{http_code}' -b "$jar" -X "$1" ${3:+-d "$3"} "$url/$2")
    echo "$code $1 $2"
    [ "$code" -lt 400 ] || failed=1
done < pages.txt
exit $failed
